/*
 * Holds the connection and path configuration and loads database and table metadata. Server, XML
 * path, login mode, user name and password are each set through their own method. HasValidConfig
 * reports whether those settings are usable. The selected database names can only be replaced
 * through SetSelectedDatabases.
 */
using DBChecker.Models;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace DBChecker.Interfaces
{
    public interface IDatabaseManager
    {
        CancellationToken CancellationToken { get; set; }
        /// <summary>
        /// Has no setter; SetSelectedDatabases is the member that changes this list.
        /// </summary>
        List<string> SelectedDatabaseNames { get; }
        bool CheckPotentialForeignKeys { get; set; }

        Task<List<string>> ReadDatabases();
        void SetSqlServer(string sqlServer);
        void SetStandardXmlPath(string standardXmlPath);
        void SetUseWindowsLogin(bool useWindowsLogin);
        void SetDatabaseUserName(string databaseUserName);
        void SetDatabaseUserPassword(string databaseUserPassword);
        bool HasValidConfig();
        string GetSqlServer();
        /// <summary>
        /// Reports whether loading succeeded as a bool result rather than through its return type
        /// being void.
        /// </summary>
        Task<bool> TryLoadStandardXml();
        SqlConnectionStringBuilder GetConnectionStringBuilder();
        void SetSelectedDatabases(List<string> databases);
        /// <summary>
        /// Returns a bool to report the outcome, while ReadDatabaseTablesStructure returns a plain
        /// Task.
        /// </summary>
        Task<bool> ReadDatabaseTables(Database database);
        Task ReadDatabaseTablesStructure(Database database);
    }
}
