/*
 * Returns the names of SQL Servers that it finds, as strings.
 */
using System.Collections.Generic;

namespace DBChecker.Interfaces
{
    public interface ISqlServerDiscovery
    {
        List<string> FindSqlServers();
    }
}
