/*
 * Declares the asynchronous checks that can be run against a database. Most checks take a database
 * or table together with column descriptions from the standard XML library. Some checks return
 * their findings as lists of strings or ErrorRecord values. The others return a plain Task, so
 * they pass nothing back through their return value. The checks share the cancellation token, the
 * potential-foreign-key flag and the Result object held as properties on the implementation.
 */
using DBChecker.Models;
using IxveNor.StandardXmlReader.Generator;
using IxveNor.StandardXmlReader.Models;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace DBChecker.Interfaces
{
    public interface ICheckManager
    {
        bool CheckPotentialForeignKeys { get; set; }
        CheckResult Result { get; set; }
        CancellationToken CancellationToken { get; set; }

        /// <summary>
        /// None of the check methods takes a connection argument, so this setter is the only member
        /// here that supplies connection details.
        /// </summary>
        void SetSqlConnectionStringBuilder(SqlConnectionStringBuilder sqlConnectionStringBuilder);

        /// <summary>
        /// The table minimum is an int, while the program minimum is passed as a string.
        /// </summary>
        Task CheckTablesMinVersion(int minVersion, string minProgramVersion, Database database);
        Task CheckForeignTrigger();
        Task CheckCompatibilityLevel(Database database);
        Task CheckQuotedIdentifier(Database database, string tableName, List<SqlSkript> sqlScripts);
        /// <summary>
        /// This check returns structured ErrorRecord entries, whereas the other checks that return
        /// findings use plain strings.
        /// </summary>
        Task<List<ErrorRecord>> CheckInvalidNullValues(Database database, Table table, List<ModelColumnInformation> tableColumns);
        Task CheckCollateErrors(string databaseName, string tableName, List<ModelColumnInformation> tableColumns);
        Task<List<string>> CheckLineBreaks(Database database, Table table, List<ModelColumnInformation> tableColumns);
        Task CheckFragmentedIndices(string databaseName, string tableName);
        /// <summary>
        /// Takes the table's schema description as a TabelleMitInfo instead of the column list that
        /// most table checks receive.
        /// </summary>
        Task<List<string>> CheckAmbiguousRecords(Database database, Table table, TabelleMitInfo tableSchema);
        Task CheckTimeInDateFields(string databaseName, Table table, Tabelle currentTable, List<ModelColumnInformation> tableColumns);
        Task CheckDFM(string databaseName);
        Task<List<string>> CheckDataTypeConflicts(Database database, Table table, List<ModelColumnInformation> tableColumns);
        Task CheckMerkmalD(string databaseName);
        Task CheckAdressKeys(string databaseName);
        Task CheckForInvalidForeignKeys(Database database, Tabelle currentTable, List<ModelColumnInformation> tableColumns);
        Task CheckOldMaskedit(string databaseName);
        Task CheckComputedColumns(string databaseName);
        /// <summary>
        /// Receives the table list as read-only, so the check is not meant to add or remove tables.
        /// </summary>
        Task CheckOldRechteverwaltung(string databaseName, IReadOnlyList<Table> tables);
    }
}
