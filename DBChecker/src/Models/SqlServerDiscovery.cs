/*
 * Lists SQL Server instances visible on the network by merging two sources: the ADO.NET data
 * source enumerator and the output of the sqlcmd tool. Names from the enumerator come first;
 * sqlcmd names are added only if not already present, ignoring case. The merged list is sorted
 * with a German, case-insensitive comparer. Any exception stops discovery and returns what was
 * gathered so far.
 */
using DBChecker.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Sql;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace DBChecker.Models
{
    public class SqlServerDiscovery : ISqlServerDiscovery, IDisposable
    {
        /// <summary>
        /// Does nothing; the class holds no disposable state.
        /// </summary>
        public void Dispose()
        {
        }

        public List<string> FindSqlServers()
        {
            var resultList = new List<string>();
            try
            {
                resultList.AddRange(ReadSqlServerNamesDotNet());
                ReadSqlServerNamesSqlCmd().ForEach(serverName =>
                {
                    // Compares against everything already collected, so a server both sources
                    // report appears once.
                    if (!resultList.Any(x => x.Equals(serverName, StringComparison.InvariantCultureIgnoreCase)))
                        resultList.Add(serverName);
                });

                var comparer = StringComparer.Create(new CultureInfo("de-DE"), true);
                resultList.Sort(comparer);
            }
            catch (Exception)
            {
            }

            return resultList;
        }

        private List<string> ReadSqlServerNamesDotNet()
        {
            var listOfSqlServers = new List<string>();

            DataTable sqlSourceTable = SqlDataSourceEnumerator.Instance.GetDataSources();

            // Daraus bauen wir unser Ergebnis
            if (sqlSourceTable.Rows.Count > 0)
            {
                foreach (DataRow sqlSource in sqlSourceTable.Rows)
                {
                    var serverName = sqlSource["ServerName"] as string;
                    var instanceName = sqlSource["InstanceName"] as string;
                    // A default instance is listed by server name alone, a named one as
                    // server\instance, e.g. SRV and SQL1 give SRV\SQL1.
                    if (String.IsNullOrWhiteSpace(instanceName))
                    {
                        listOfSqlServers.Add(serverName);
                    }
                    else
                    {
                        listOfSqlServers.Add(serverName + "\\" + instanceName);
                    }
                }
            }

            return listOfSqlServers;
        }

        private List<string> ReadSqlServerNamesSqlCmd()
        {
            var list = new List<string>();

            // sqlcmd -Lc
            using (var sqlCmdProc = new Process())
            {
                sqlCmdProc.StartInfo.FileName = "sqlcmd";
                sqlCmdProc.StartInfo.Arguments = "-Lc";
                sqlCmdProc.StartInfo.RedirectStandardOutput = true;
                sqlCmdProc.StartInfo.CreateNoWindow = true;
                sqlCmdProc.StartInfo.UseShellExecute = false;
                sqlCmdProc.Start();
                // Output is read to the end before WaitForExit so a full output pipe cannot stall
                // the process; each line is kept as-is.
                while (!sqlCmdProc.StandardOutput.EndOfStream)
                {
                    string line = sqlCmdProc.StandardOutput.ReadLine();
                    list.Add(line);
                }

                sqlCmdProc.WaitForExit();
            }
            return list;
        }
    }
}
