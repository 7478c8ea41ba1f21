/*
 * Connects to a SQL Server and fills Database models with database names, table names and column
 * details. All connection settings sit in one SqlConnectionStringBuilder that every call shares.
 * The setters write to it, and each read method builds its connection string from its current
 * state. The two table readers also overwrite its InitialCatalog. A typical order is to configure
 * login and server, list databases, then read a database's tables and then their structure, which
 * needs Tables to be filled first.
 */
using DBChecker.Interfaces;
using DBChecker.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace DBChecker.Manager
{
    public class DatabaseManager : IDatabaseManager
    {
        private IResourcenManager ResourcenManager { get; }
        private ISqlReader SqlReader { get; }
        /// <summary>
        /// Shared and mutable: InitialCatalog keeps the last database read, so later ReadDatabases
        /// calls connect with that catalog too.
        /// </summary>
        private SqlConnectionStringBuilder Builder { get; } = new SqlConnectionStringBuilder();
        private IStandardXmlLocator StandardXmlLocator { get; }
        public List<string> SelectedDatabaseNames { get; set; }
        public CancellationToken CancellationToken { get; set; }
        public bool CheckPotentialForeignKeys { get; set; } = false;

        public DatabaseManager(IResourcenManager resourcenManager, IStandardXmlLocator standardXmlLocator, ISqlReader sqlReader)
        {
            this.ResourcenManager = resourcenManager;
            StandardXmlLocator = standardXmlLocator;
            SqlReader = sqlReader;
            // A server that cannot be reached fails after SqlClient's default 15 seconds instead of
            // being waited for indefinitely.
            Builder.ConnectTimeout = 15;
        }

        public async Task<List<string>> ReadDatabases()
        {
            var databases = new List<string>();

            // Passes a default token, so the CancellationToken property cannot cancel this
            // listing. Each row's first column must be a string.
            await SqlReader.ReadLineByLine(
                    ResourcenManager.GetReadDatabasesScript(),
                    Builder.ConnectionString,
                    reader =>
                    {
                        databases.Add(reader.GetString(0));
                    },
                    default(CancellationToken));

            return databases;
        }

        public void SetDatabaseUserName(string databaseUserName)
        {
            // Ignored while Windows login is on, so SetUseWindowsLogin(false) must come before
            // this call for the name to be kept. The same holds for the password setter.
            if (Builder.IntegratedSecurity == false) { Builder.UserID = databaseUserName; }
        }

        public void SetDatabaseUserPassword(string databaseUserPassword)
        {
            if (Builder.IntegratedSecurity == false) { Builder.Password = databaseUserPassword; }
        }

        public void SetSqlServer(string sqlServer)
        {
            Builder.DataSource = sqlServer;
        }

        public void SetStandardXmlPath(string standardXmlPath)
        {
            StandardXmlLocator.SetXmlPath(standardXmlPath);
        }

        public void SetUseWindowsLogin(bool useWindowsLogin)
        {
            Builder.IntegratedSecurity = useWindowsLogin;
        }

        /// <summary>
        /// Password is not checked. For example, DataSource "srv" with IntegratedSecurity false and
        /// an empty UserID returns false.
        /// </summary>
        public bool HasValidConfig()
        {
            return StandardXmlLocator.HasValidPath()
                   && string.IsNullOrEmpty(Builder.DataSource) == false
                   && (Builder.IntegratedSecurity || string.IsNullOrEmpty(Builder.UserID) == false);
        }

        public string GetSqlServer()
        {
            return Builder.DataSource;
        }

        public async Task<bool> TryLoadStandardXml()
        {
            // Runs the path and definition checks on a thread-pool thread. The result is true only
            // when both checks pass.
            return await Task.Run(() =>
            {
                if (StandardXmlLocator.HasValidPath() == false)
                {
                    return false;
                }
                if (StandardXmlLocator.HasValidDefinition())
                {
                    return true;
                }
                return false;
            });
        }

        public SqlConnectionStringBuilder GetConnectionStringBuilder()
        {
            // Returns the shared instance itself, so changes made by the caller affect every later
            // query.
            return Builder;
        }

        public void SetSelectedDatabases(List<string> databases)
        {
            this.SelectedDatabaseNames = databases;
        }

        public async Task<bool> ReadDatabaseTables(Database database)
        {
            // Any failure, including cancellation, becomes false. Tables added before the failure
            // stay in database.Tables.
            try
            {
                Builder.InitialCatalog = database.Name;

                string tablesScript = ResourcenManager.GetTablesScript();

                await SqlReader.ReadLineByLine(
                                    tablesScript, 
                                    Builder.ConnectionString,
                                    reader => database.Tables.Add(new Table(reader.GetString(0))),
                                    CancellationToken);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public async Task ReadDatabaseTablesStructure(Database database)
        {
            Builder.InitialCatalog = database.Name;

            // Exceptions here are not caught, unlike in ReadDatabaseTables, so they reach the
            // caller.
            foreach (Table table in database.Tables)
            {
                string tableSchemaScript = ResourcenManager.GetTableSchemaScript();
                // The table name is put into the script by plain text replacement of the
                // placeholder, and the script is fetched again for each table.
                tableSchemaScript = tableSchemaScript.Replace("$TABLENAME$", table.Name);

                // Column 0 is skipped. Precision is read as a nullable byte and widened to int?,
                // so that result column must be a single-byte type, whereas ordinals 3 and 5 are
                // read as int.
                await SqlReader.ReadLineByLine(
                                    tableSchemaScript,
                                    Builder.ConnectionString,
                                    reader => table.Columns.Add(new Column
                                    {
                                        Name = reader.GetString(1),
                                        DataType = reader.GetString(2),
                                        MaxLength = reader.IsDBNull(3) ? (int?)null : reader.GetFieldValue<int?>(3),
                                        NumericPrecision = reader.IsDBNull(4) ? (int?)null : reader.GetFieldValue<byte?>(4),
                                        NumericScale = reader.IsDBNull(5) ? (int?)null : reader.GetFieldValue<int?>(5)
                                    }),
                                    CancellationToken);
            }
        }
    }
}
