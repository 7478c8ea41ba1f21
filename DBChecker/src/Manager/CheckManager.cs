/*
 * Runs a series of database consistency checks against SQL Server and collects what it finds as
 * errors, warnings and hints in the shared Result object. Most methods follow the same pattern:
 * build or fetch a SQL script through ResourcenManager, run it with SqlReader.ReadLineByLine on
 * the stored SqlConnectionStringBuilder, and turn each returned row into a message.
 * SetSqlConnectionStringBuilder and the Result property must both be set before any check runs.
 * Many checks point the shared builder's InitialCatalog at the target database, so a check that
 * does not set it (for example the trigger or version checks) runs against whatever catalog the
 * previous call left there. Several table checks return message lists to the caller instead of
 * writing to Result, and column metadata from the standard XML (ModelColumnInformation, Tabelle)
 * is compared with the live schema (Table, Column).
 */
using DBChecker.Interfaces;
using DBChecker.Models;
using IxveNor.StandardXmlReader.Generator;
using IxveNor.StandardXmlReader.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DBChecker.Manager
{
    /// <summary>
    /// Holds no per-call state apart from the shared builder, Result and token, so all checks for
    /// one run share one Result and one connection builder.
    /// </summary>
    public class CheckManager : ICheckManager
    {
        /// <summary>
        /// Only stores the three collaborators; the connection builder is supplied later through
        /// SetSqlConnectionStringBuilder.
        /// </summary>
        public CheckManager(IResourcenManager resourcenManager, IStandardXmlManager standardXmlManager, ISqlReader sqlReader)
        {
            ResourcenManager = resourcenManager;
            StandardXmlManager = standardXmlManager;
            SqlReader = sqlReader;
        }

        /// <summary>
        /// Read only by CheckForInvalidForeignKeys: when false, foreign keys marked Inaktiv are
        /// skipped; when true they are checked and their findings go to Warnings instead of Errors.
        /// </summary>
        public bool CheckPotentialForeignKeys { get; set; }

        /// <summary>
        /// Target for all findings; its Errors, Warnings and Hints lists are appended to directly,
        /// so it must be assigned before any check is called.
        /// </summary>
        public CheckResult Result { get; set; }

        /// <summary>
        /// Passed to every ReadLineByLine call so that a running query can be cancelled.
        /// </summary>
        public CancellationToken CancellationToken { get; set; }

        private IResourcenManager ResourcenManager { get; set; }

        /// <summary>
        /// Mutable and shared by every check; most methods overwrite InitialCatalog on it before
        /// querying.
        /// </summary>
        private SqlConnectionStringBuilder SqlConnectionStringBuilder { get; set; }

        private IStandardXmlManager StandardXmlManager { get; }

        private ISqlReader SqlReader { get; }

        /// <summary>
        /// Takes one of two paths depending on whether the database has a ReorganisationHistory
        /// table, and adds either a hint that the version is sufficient or one error per failing
        /// row or program.
        /// </summary>
        public async Task CheckTablesMinVersion(int minVersion, string minProgramVersion, Database database)
        {
            var connectionString = SqlConnectionStringBuilder.ConnectionString;
            string sql;

            // The existence check decides which script runs; connectionString is captured once
            // here, so the catalog in the builder at call time applies to both queries.
            var existsTableReorganisationHistory = await SqlReader.DoesTableExist(connectionString, database.Name, "ReorganisationHistory");

            if (existsTableReorganisationHistory)
            {
                //Compare Mindestversion from standardXML with SQL-Version of the ReorganisationHistory.

                sql = ResourcenManager.GetReorganisationHistoryVersionScript(database.Name);

                // One message is added per returned row, so several version rows produce several
                // errors or hints.
                await SqlReader.ReadLineByLine(sql, connectionString, reader =>
                {
                    string sqlVersion = reader.GetString(0);

                    // The first column must hold an integer in text form; for example "12" with
                    // minVersion 15 gives an error, "15" or higher gives the hint.
                    if (Int32.Parse(sqlVersion) < minVersion)
                    {
                        Result.Errors.Add(string.Format("Die Programmversion ({0}) ist kleiner als die Mindestversion ({1}).", sqlVersion, minVersion));
                    }
                    else
                    {
                        Result.Hints.Add("Die Version der Standard.xml der Datenbank '" + database.Name + "' ist ausreichend.");
                    }
                }, CancellationToken);
            }
            else
            {
                // Compare Mindestversion from standardXML with SQL-Version of the MinVersion.

                //Programm koppeling
                List<string> programmList = new List<string>();
                // The script receives minVersion and returns the names of coupled programs, one
                // per row in the first column; each name becomes one error below.
                sql = ResourcenManager.GetCheckMinVersionScript(database.Name, minVersion);

                await SqlReader.ReadLineByLine(sql, connectionString, reader =>
                {
                    programmList.Add(reader.GetString(0));
                }, CancellationToken);

                // An empty list means no coupled program fell below the minimum, which is reported
                // as a sufficient version.
                if (programmList.Any())
                {
                    foreach (var programm in programmList)
                    {
                        // Versions are looked up one program at a time with a separate query,
                        // after the list query above has finished.
                        var programmVersion = await GetProgramVersion(database, programm);

                        Result.Errors.Add("Programm-Kopplung - '" + programm + "' Version '" + programmVersion +
                                          "' entspricht nicht der Mindestversion '" + minProgramVersion +
                                          "'. Sofern diese Kopplung noch genutzt wird, reorganisieren Sie den Mandanten mit allen gekoppelten Programmen vor dem Update. " +
                                          "Wird die Kopplung nicht mehr genutzt, wird Ihnen nach dem Update, vor Beginn der Reorganisation, angeboten die Kopplung " +
                                          "vom Programm entfernen zu lassen. Erst dann ist die Reorganisation des Mandanten möglich.");
                    }
                }
                else
                {
                    Result.Hints.Add("Die Version der Standard.xml der Datenbank '" + database.Name + "' ist ausreichend.");
                }
            }
        }

        /// <summary>
        /// Returns "0.0" when the script yields no row or only empty values.
        /// </summary>
        private async Task<string> GetProgramVersion(Database database, string programm)
        {
            var version = "0.0";
            var connectionString = SqlConnectionStringBuilder.ConnectionString;
            string sql = ResourcenManager.GetProgramVersionScript(database.Name, programm);

            await SqlReader.ReadLineByLine(sql, connectionString, reader =>
            {
                // Each non-empty row overwrites the previous one, so with several rows the last
                // non-empty value wins.
                version = !String.IsNullOrEmpty(reader.GetString(0)) ? reader.GetString(0) : version;
            }, CancellationToken);

            return version;
        }

        /// <summary>
        /// Does not set InitialCatalog, so it runs in whatever catalog the builder currently names;
        /// each row becomes one error.
        /// </summary>
        public async Task CheckForeignTrigger()
        {
            string sql = ResourcenManager.GetForeignTriggerScript();
            await this.SqlReader.ReadLineByLine(sql, SqlConnectionStringBuilder.ConnectionString,
                reader =>
                {
                    // The script is expected to return the trigger name in column 0 and the table
                    // name in column 1.
                    Result.Errors.Add(string.Format("Unbekannter Trigger an Tabelle {0}: {1}",
                        reader.GetString(1), reader.GetString(0)));
                }, CancellationToken);
        }
        
        /// <summary>
        /// Checks the master database first and then the target database, each producing exactly
        /// one error or hint.
        /// </summary>
        public async Task CheckCompatibilityLevel(Database database)
        {
            // Each call reads the level through its own script, which is built with the database
            // name, so the shared builder's catalog is not changed here.
            await ReadAndCheckCompatibilityLevel("master");
            await ReadAndCheckCompatibilityLevel(database.Name);
            
            async Task ReadAndCheckCompatibilityLevel(string databaseName)
            {
                byte? level = null;
                
                await SqlReader.ReadLineByLine(ResourcenManager.GetReadCompatibilityLevelScript(databaseName),
                    SqlConnectionStringBuilder.ConnectionString,
                    reader =>
                    {
                        // Stays null if the callback never runs or the reader has no rows, which
                        // leads to the "could not be determined" error below.
                        level = reader.HasRows ? reader.GetByte(0) : (byte?)null;
                    }, CancellationToken);

                // A missing level ends the local check early so that the comparison below never
                // sees a null.
                if (!level.HasValue)
                {
                    Result.Errors.Add($"CompatibilityLevel der {databaseName}-Datenbank konnte nicht bestimmt werden.");
                    return;
                }

                const byte minimumLevel = 150;

                // For example a level of 140 adds an error showing 140 and 150, while 150 or
                // higher adds the hint.
                if (level.Value < minimumLevel)
                {
                    Result.Errors.Add(
                        $"CompatibilityLevel der {databaseName}-Datenbank ist zu niedrig. Gefunden: {level.Value}, Mindestens erwartet: {minimumLevel}");
                    return;
                }
                Result.Hints.Add($"CompatibilityLevel der {databaseName}-Datenbank: {level.Value}. Das CompatibilityLevel der Datenbank ist ausreichend.");
            }
        }

        /// <summary>
        /// Formats each row as "[Kuerzel (Programmklasse)]" or, with withSection, "[Kuerzel
        /// (Programmklasse):Sektion]" and appends it to the caller's list, so the caller controls
        /// clearing between queries.
        /// </summary>
        private async Task ReadSql(string sql, bool withSection, List<string> results)
        {
            await SqlReader.ReadLineByLine(sql, SqlConnectionStringBuilder.ConnectionString, reader =>
            {
                // GetValue is used so that non-string values are formatted rather than failing a
                // typed read.
                var section = withSection ? ":" + reader.GetValue(reader.GetOrdinal("Sektion")) : null;
                results.Add($"[{reader.GetValue(reader.GetOrdinal("Kuerzel"))} ({reader.GetValue(reader.GetOrdinal("Programmklasse"))}){section}]");
            }, CancellationToken);
        }

        /// <summary>
        /// Collects trigger names returned by the quoted-identifier script for one table and
        /// reports all of them in a single error.
        /// </summary>
        public async Task CheckQuotedIdentifier(Database database, string tableName, List<SqlSkript> sqlScripts)
        {
            var invalidObjects = new List<string>();
            // Changes the shared builder's catalog, which also affects later checks that do not
            // set it.
            SqlConnectionStringBuilder.InitialCatalog = database.Name;
            await SqlReader.ReadLineByLine(ResourcenManager.GetQuotedIdentifierScript(tableName),
                SqlConnectionStringBuilder.ConnectionString, reader =>
                {
                    var objectName = reader.GetString(reader.GetOrdinal("name"));
                    // A trigger counts as unknown only if no entry in sqlScripts has its name and
                    // it is not one of four fixed names, the last built from the table, for
                    // example "SL_ai_Artikel_KeyAuto" for table Artikel.
                    bool isUnknownTrigger = sqlScripts.Find(x => x.Name == objectName) == null && !new[] { "SL_ai_Kunden_InsertCRMAdresse", "SL_ai_Liefer_InsertCRMAdresse", "SL_ai_Interess_InsertCRMAdresse", "SL_ai_" + tableName + "_KeyAuto" }.Contains(objectName);
                    if (isUnknownTrigger)
                    {
                        invalidObjects.Add(objectName);
                    }
                }, CancellationToken);
            
            // Nothing is reported when every returned trigger is known.
            if (invalidObjects.Any())
            {
                Result.Errors.Add("Folgende Trigger zur Tabelle '" + tableName + "' in '" + database.Name +
                                  "' haben die falsche \"QUOTED_IDENTIFIER\" Einstellungen (\"OFF\"): " +
                                  String.Join(",", invalidObjects) +
                                  ".");
            }
        }

        /// <summary>
        /// Runs the same check once for each of two collations; the second call runs whatever the
        /// first returned, because &amp;= evaluates its right side unconditionally.
        /// </summary>
        public async Task CheckCollateErrors(string databaseName, string tableName, List<ModelColumnInformation> tableColumns)
        {
            // CheckCollates only reports through Result.Hints; its boolean return values are
            // combined into collatesValid.
            var collatesValid = await CheckCollates("Latin1_General_CS_AS");
            collatesValid &= await CheckCollates("Latin1_General_CI_AS");

            async Task<bool> CheckCollates(string collation)
            {
                var invalidColumns = new Dictionary<string, string>();
                var tableColumnsNotComputedWithCorrectCollate = new List<string>();
                foreach (var tableColumn in tableColumns)
                {
                    // Only non-computed columns whose standard collation equals the one being
                    // checked are passed to the script.
                    if (!tableColumn.IsComputed && tableColumn.Collation == collation)
                    {
                        // Names are wrapped as N'...' literals so the script can use them in an IN
                        // list, e.g. N'Name',N'Ort'.
                        tableColumnsNotComputedWithCorrectCollate.Add("N'" + tableColumn.Name + "'");
                    }
                }

                if (tableColumnsNotComputedWithCorrectCollate.Any())
                {
                    // The query is skipped entirely when no column uses this collation, so the
                    // catalog is only changed when needed.
                    SqlConnectionStringBuilder.InitialCatalog = databaseName;
                    await SqlReader.ReadLineByLine(ResourcenManager.GetCollateErrorsScript(tableName, collation, tableColumnsNotComputedWithCorrectCollate),
                        SqlConnectionStringBuilder.ConnectionString, reader =>
                        {
                            // Dictionary.Add throws if the script returns the same column name
                            // twice.
                            invalidColumns.Add(reader.GetString(reader.GetOrdinal("column_name")), reader.GetString(reader.GetOrdinal("collation_name")));
                        }, CancellationToken);
                    if (invalidColumns.Any())
                    {
                        // Joining a dictionary prints each entry as "[column, collation]".
                        var message = $"Folgende Spalten der Tabelle {tableName} haben eine vom Standard {collation} abweichende Sortierung: {String.Join(",", invalidColumns)}. Diese werden per Reorganisiation versucht, zu korrigieren.";
                        // Identical messages are not added twice, which matters when the same
                        // table is checked again in one run.
                        if (!Result.Hints.Contains(message))
                        {
                            Result.Hints.Add(message);
                        }

                        // False signals that at least one column deviates from this collation.
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Must be called before any check; the builder is kept and modified in place by the
        /// checks.
        /// </summary>
        public void SetSqlConnectionStringBuilder(SqlConnectionStringBuilder sqlConnectionStringBuilder)
        {
            SqlConnectionStringBuilder = sqlConnectionStringBuilder;
        }

        /// <summary>
        /// Returns one ErrorRecord per row that holds NULL in a column declared NOT NULL, skipping
        /// columns missing from the live table and columns the reorganisation repairs.
        /// </summary>
        public async Task<List<ErrorRecord>> CheckInvalidNullValues(Database database, Table table, List<ModelColumnInformation> tableColumns)
        {
            // The upper-case name is used for the Constants lookup and stored in each ErrorRecord.
            var tableName = table.Name.ToUpper();

            var errors = new List<ErrorRecord>();

            var notNullableColumns = tableColumns
                .Where(x => !x.IsNullAllowed).ToList();

            // Keeps only columns that actually exist in the live table, so the generated query
            // does not name unknown columns.
            notNullableColumns.RemoveAll(x => !table.Columns.Any(y => y.Name == x.Name));

            // fields which are repaired by reorganisation process

            if (Constants.FelderDieReorgRepariert.ContainsKey(tableName))
            {
                // The stored value is a semicolon-separated field list; both sides are upper-cased
                // so the comparison ignores case.
                var felder = Constants.FelderDieReorgRepariert[table.Name.ToUpper()].ToUpper().Split(';');
                notNullableColumns.RemoveAll(x => felder.Contains(x.Name.ToUpper()));
            }

            // With no columns left there is nothing to query and an empty list is returned without
            // touching the database.
            if (!notNullableColumns.Any())
            {
                return errors;
            }

            // Select list and filter use the same column order, e.g. for A and B: "select [A],[B]
            // from [T] where [A] is null or [B] is null".
            var notNullableColumnNames = String.Join(",", notNullableColumns.Select(x => $"[{x.Name}]"));
            var notNullableColumnsEvaluation = String.Join(" or ", notNullableColumns.Select(x => $"[{x.Name}] is null"));

            // Only the not-nullable columns are selected, so the field index i below corresponds
            // to notNullableColumns[i].
            var query =
                $"select {notNullableColumnNames} from [{table.Name}] where {notNullableColumnsEvaluation}";

            var idRow = notNullableColumns.FirstOrDefault(x => x.IsIdentity);
            var primaryColumn = tableColumns.FirstOrDefault(x => x.IsPrimary);

            SqlConnectionStringBuilder.InitialCatalog = database.Name;

            try
            {
                await SqlReader.ReadLineByLine(query,
                    SqlConnectionStringBuilder.ConnectionString,
                    reader =>
                    {
                        // The identity and primary key values are read by column name from the
                        // result row.
                        var id = reader.GetInt32(reader.GetOrdinal(idRow.Name));
                        var key = reader.GetFieldValue<Guid>(reader.GetOrdinal(primaryColumn.Name));

                        var columnList = new List<string>();
                        // Walks the selected fields by position; position i maps back to
                        // notNullableColumns[i] because the select list was built in that order.
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            if (reader.IsDBNull(i))
                            {
                                // Collects the names of the columns that are NULL in this row.
                                columnList.Add(notNullableColumns[i].Name);
                            }
                        }

                        errors.Add(new ErrorRecord()
                        {
                            IdColumn = idRow.Name,
                            Id = id,
                            Key = key.ToString(),
                            Table = tableName,                        
                            Database = database.Name,
                            ErrorText = "Datensatz entspricht NICHT den 'NOT NULL' Regeln"
                        });
                    }, CancellationToken);
            }
            catch (Exception ex)
            {
                // A failed query is reported in Result.Errors, and any records collected before
                // the failure are still returned.
                Result.Errors.Add($"ERROR in {table.Name}: {ex.Message}");
            }
            return errors;
        }

        /// <summary>
        /// Returns one message per row whose primary or identity columns contain a carriage return
        /// or line feed.
        /// </summary>
        public async Task<List<string>> CheckLineBreaks(Database database, Table table, List<ModelColumnInformation> tableColumns)
        {
            var messages = new List<string>();
            // Identity columns are included even when not primary, and columns missing from the
            // live table are dropped.
            var primaryFields = tableColumns.Where(x => x.IsPrimary || x.IsIdentity).ToList();
            primaryFields.RemoveAll(x => !table.Columns.Any(y => y.Name == x.Name));
            if (!primaryFields.Any())
            {
                return messages;
            }

            var primaryFieldNames = String.Join(",", primaryFields.Select(x => $"[{x.Name}]"));
            // Each column contributes a test for CHAR(13) or CHAR(10), joined with "or", so one
            // line break in any key column selects the row.
            var primaryFieldsEvaluation = String.Join(" or ", primaryFields.Select(x => $"CHARINDEX(CHAR(13), [{x.Name}]) <> 0 OR CHARINDEX(CHAR(10), [{x.Name}]) <> 0"));

            var query = $"select {primaryFieldNames} from [{table.Name}] where {primaryFieldsEvaluation}";

            // The row id is read from the first identity column of the model, found in the full
            // column list.
            var idRow = tableColumns.FirstOrDefault(x => x.IsIdentity);

            SqlConnectionStringBuilder.InitialCatalog = database.Name;

            try
            {
                await SqlReader.ReadLineByLine(query,
                    SqlConnectionStringBuilder.ConnectionString,
                    reader =>
                    {
                        // The identity column must be among the selected fields, or GetOrdinal
                        // cannot find it.
                        var id = reader.GetInt32(reader.GetOrdinal(idRow.Name));

                        var columnList = new List<string>();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // The identity value is already in front of the message, so only the
                            // other key columns are listed.
                            if (primaryFields[i].Name != idRow.Name)
                            {
                                var value = reader.GetValue(i);
                                columnList.Add($"{primaryFields[i].Name}: [{value}]");
                            }
                        }

                        // Produces lines such as "17: Nummer: [A1<line break>B2]".
                        messages.Add($"{id}: {String.Join(", ", columnList)}");
                    }, CancellationToken);
            }
            catch (Exception ex)
            {
                Result.Errors.Add($"ERROR in {table.Name}: {ex.Message}");
            }
            return messages;
        }

        /// <summary>
        /// Collects the indexes returned by the fragmentation script for one table into a single
        /// warning.
        /// </summary>
        public async Task CheckFragmentedIndices(string databaseName, string tableName)
        {
            var indices = new Dictionary<string, string>();
            SqlConnectionStringBuilder.InitialCatalog = databaseName;
            await SqlReader.ReadLineByLine(ResourcenManager.GetFragmentedIndicesScript(databaseName, tableName),
                SqlConnectionStringBuilder.ConnectionString, reader =>
                {
                    var degree = reader.GetDouble(reader.GetOrdinal("Fragmentierung"));
                    // Formatted with two decimals in the current culture, e.g. 37.5 becomes
                    // "37.50%" or "37,50%"; a repeated index name would make Dictionary.Add throw.
                    indices.Add(reader.GetString(reader.GetOrdinal("Indexname")), $"{degree.ToString("F", CultureInfo.CurrentCulture)}%");
                }, CancellationToken);

            if (indices.Any())
            {
                // Each entry prints as "[Indexname, 37.50%]".
                var indicesText = String.Join(",", indices);
                Result.Warnings.Add($"Folgende Indizes zur Tabelle {tableName} sind fragmentiert und sollten neu erstellt werden: {indicesText}");
            }
        }

        /// <summary>
        /// For every unique index of the standard schema, runs a duplicate-value query and returns
        /// the script's first column of each row as a message.
        /// </summary>
        public async Task<List<string>> CheckAmbiguousRecords(Database database, DBChecker.Models.Table table, TabelleMitInfo tableSchema)
        {
            var messages = new List<string>();

            // Only indexes flagged IstEindeutig are checked.
            var uniqueIndeces = tableSchema.Tabelle.Indizes.Where(x => x.IstEindeutig).ToList();
            foreach (var index in uniqueIndeces)
            {
                var columnNames = new List<string>();
                foreach (var feldName in index.Feldnamen)
                {
                    var column = tableSchema.Tabelle.Felder.Items.FirstOrDefault(x => x.Name == feldName);
                    if (column != null)
                    {
                        // For a case-insensitive collation the column is compared upper-cased, so
                        // values differing only in case count as duplicates, matching what the
                        // unique index would reject.
                        if (column.Collation == "Latin1_General_CI_AS")
                        {
                            columnNames.Add($"UPPER([{column.Name}])");
                        }
                        else
                        {
                            columnNames.Add($"[{column.Name}]");
                        }
                    }
                }

                // An index whose fields are all missing from the schema is skipped.
                if (columnNames.Any())
                {
                    try
                    {
                        SqlConnectionStringBuilder.InitialCatalog = database.Name;

                        // The index's WhereSql is passed along so that a filtered unique index is
                        // checked only over the rows it covers.
                        var sql = ResourcenManager.GetFieldsWithSameValueScript(table.Name, index.WhereSql, columnNames);

                        await SqlReader.ReadLineByLine(sql, SqlConnectionStringBuilder.ConnectionString,
                            reader =>
                            {
                                // The script decides what the first column holds; it is added as
                                // text.
                                messages.Add(reader.GetValue(0).ToString());
                            }, CancellationToken);
                    }
                    catch (Exception ex)
                    {
                        // Errors are caught per index, so one failing index does not stop the
                        // checks of the others.
                        Result.Errors.Add($"ERROR in {table.Name}: {ex.Message}");
                    }
                }
            }

            return messages;
        }

        /// <summary>
        /// Compares each standard column with the live column of the same name and runs a range or
        /// length check chosen by the pair of types; the findings are returned, not written to
        /// Result.
        /// </summary>
        public async Task<List<string>> CheckDataTypeConflicts(Database database, DBChecker.Models.Table table, List<ModelColumnInformation> tableColumns)
        {
            var messages = new List<string>();

            // Every sub-check below runs in this catalog through ReadSql.
            SqlConnectionStringBuilder.InitialCatalog = database.Name;

            foreach (var standardXmlColumn in tableColumns)
            {
                if (standardXmlColumn.IsComputed)
                {
                    continue;
                }

                if (standardXmlColumn.IsTimeStamp)
                {
                    continue;
                }

                var column = table.Columns.FirstOrDefault(x => x.Name == standardXmlColumn.Name);
                if (column == null)
                {
                    continue;
                }

                var sqlType = column.DataType.ToUpper();

                // Recomputed per column; the primary column is preferred and the identity column
                // is used when there is no primary.
                var primaryColumn = tableColumns.FirstOrDefault(x => x.IsPrimary);
                var idColumn = tableColumns.FirstOrDefault(x => x.IsIdentity);
                // Its name is passed to every sub-check; a table with neither a primary nor an
                // identity column leaves this null.
                var indexColumn = primaryColumn ?? idColumn;

                // A match compares the enum name upper-cased with the SQL type, e.g. NVarChar with
                // "NVARCHAR"; BigInt stored as INT and Date stored as DATETIME also count as
                // matches.
                if (standardXmlColumn.DatabaseType.ToString().ToUpper() == sqlType ||
                    (standardXmlColumn.DatabaseType == SqlDbType.BigInt && sqlType == "INT") ||
                    (standardXmlColumn.DatabaseType == SqlDbType.Date && sqlType == "DATETIME"))
                {
                    // datatype match

                    switch (standardXmlColumn.DatabaseType)
                    {
                        // With matching types only strings and decimals are checked further, for
                        // length and for precision or scale.
                        case SqlDbType.NVarChar:
                            messages.AddRange(await CheckDataTypeConflicts_String(indexColumn.Name, table.Name, standardXmlColumn, column));
                            break;
                        case SqlDbType.Decimal:
                            messages.AddRange(await CheckDataTypeConflicts_DecimalWithFixedPoint(indexColumn.Name, table.Name, standardXmlColumn, column));
                            break;
                    }
                }
                else
                {
                    // datatype mismatch

                    switch (standardXmlColumn.DatabaseType)
                    {
                        // Float and Image mismatches are accepted without a check, and types not
                        // listed fall through with no message.
                        case SqlDbType.Float:
                            break;
                        case SqlDbType.Image:
                            break;
                        case SqlDbType.SmallInt:
                            messages.AddRange(await CheckDataTypeConflicts_SmallInt(indexColumn.Name, table.Name, standardXmlColumn, column));
                            break;
                        case SqlDbType.TinyInt:
                            messages.AddRange(await CheckDataTypeConflicts_TinyInt(indexColumn.Name, table.Name, standardXmlColumn, column));
                            break;
                        case SqlDbType.Int:
                            messages.AddRange(await CheckDataTypeConflicts_Int(indexColumn.Name, table.Name, standardXmlColumn, column));
                            break;
                        case SqlDbType.Decimal:
                            messages.AddRange(await CheckDataTypeConflicts_Decimal(indexColumn.Name, table.Name, standardXmlColumn, column));
                            break;
                        case SqlDbType.Money:
                            messages.AddRange(await CheckDataTypeConflicts_Currency(indexColumn.Name, table.Name, standardXmlColumn, column));
                            break;
                    }
                }
            }

            return messages;
        }

        /// <summary>
        /// This method reads the table definition of the standard.xml. All columns, where
        /// the datatype "Date" is used for the datatype "DateTime" are filled in this way.
        /// A check is made to see whether any value is stored in these columns with a time
        /// which is not at 00:00.
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="table"></param>
        /// <param name="currentTable"></param>
        /// <param name="tableColumns"></param>
        /// <returns></returns>
        public async Task CheckTimeInDateFields(string databaseName, Table table, Tabelle currentTable, List<ModelColumnInformation> tableColumns)
        {
            var invalidColumns = new List<string>();
            var messages = new List<string>();

            // find Fields wich has a missformated date column
            foreach (var field in currentTable.Felder.Items)
            {
                // Only fields typed DateVeraltet in the standard XML that also exist in the live
                // table are checked.
                if (field.Datentyp == StandardXmlDatenTyp.DateVeraltet &&
                    table.Columns.Find(x => x.Name == field.Name) !=
                    null)
                {
                    invalidColumns.Add(field.Name);
                }
            }

            if (!invalidColumns.Any())
            {
                return;
            }

            // a read of the records always need one primary fields so we get this by reading the table definition
            var primaryFields = tableColumns.Where(x => x.IsPrimary || x.IsIdentity).ToList();
            primaryFields.RemoveAll(x => !table.Columns.Any(y => y.Name == x.Name));
            var primaryFieldNames = String.Join(",", primaryFields.Select(x => $"[{x.Name}]"));
            // The select list holds the key fields present in the live table, so the reader's
            // field positions follow primaryFields.
            var query = new StringBuilder($"select {primaryFieldNames} from [{table.Name}] where ");

            // we use the iD for ADO.NET column reference (must be identity)
            var idRow = tableColumns.FirstOrDefault(x => x.IsIdentity);

            // read every record with a time which is not 0:00
            for (int i = 0; i < invalidColumns.Count; i++)
            {
                if (i != 0)
                {
                    query.Append(" or ");
                }

                // For columns Datum and Lieferdatum the filter becomes "CAST(Datum AS TIME) <>
                // '00:00:00' or CAST(Lieferdatum AS TIME) <> '00:00:00'".
                query.Append("CAST(" + invalidColumns[i] + " AS TIME) <> '00:00:00'");
            }

            SqlConnectionStringBuilder.InitialCatalog = databaseName;

            try
            {
                await SqlReader.ReadLineByLine(query.ToString(),
                    SqlConnectionStringBuilder.ConnectionString,
                    reader =>
                    {
                        var id = reader.GetInt32(reader.GetOrdinal(idRow.Name));

                        var columnList = new List<string>();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // The identity value already starts the line, so only the remaining
                            // key fields are listed.
                            if (primaryFields[i].Name != idRow.Name)
                            {
                                var value = reader.GetValue(i);
                                columnList.Add($"{primaryFields[i].Name}: [{value}]");
                            }
                        }

                        messages.Add($"{id}: {String.Join(", ", columnList)}");
                    }, CancellationToken);
            }
            catch (Exception ex)
            {
                Result.Errors.Add($"ERROR in {table.Name}: {ex.Message}");
            }

            if (messages.Any())
            {
                // All affected records go into one warning, one per line, and only when at least
                // one was found.
                Result.Warnings.Add($"Folgende Datensätze der Tabelle {table.Name} enthalten einen Zeitanteil in einem nur als Datum festgelegtem Feld. Der Zeitanteil wird in einer zukünftigen Version verloren gehen: {String.Join(Environment.NewLine, messages)}");
            }
        }
        /// <summary>
        /// Any exception while reading is reported as the DFM table being missing or unreadable and
        /// ends the check.
        /// </summary>
        public async Task CheckDFM(string databaseName)
        {
            var blobkeys = new List<string>();

            SqlConnectionStringBuilder.InitialCatalog = databaseName;

            try
            {
                await SqlReader.ReadLineByLine(ResourcenManager.GetDFMScript(),
                    SqlConnectionStringBuilder.ConnectionString,
                    reader =>
                    {
                        // Each returned blob key is one that the script flags; they are reported
                        // together in one error.
                        blobkeys.Add(reader.GetString(reader.GetOrdinal("Blobkey")));
                    }, CancellationToken);
            }
            catch (Exception ex)
            {
                // The early return stops a partial list from also being reported.
                Result.Errors.Add("Die DFM-Tabelle existiert nicht, bzw. konnte nicht geöffnet werden: " + ex.Message);
                return;
            }

            // An empty result adds nothing.
            if (blobkeys.Any())
            {
                Result.Errors.Add($"Für folgende BlobKeys müssen in der DFM-Tabelle die verschiedenen Groß/Klein-Schreibungen korrigiert werden: {String.Join(",", blobkeys)}");
            }
        }

        /// <summary>
        /// Reports rows of MerkmalD returned by the duplicate script in one error, or a single
        /// error if the query fails.
        /// </summary>
        public async Task CheckMerkmalD(string databaseName)
        {
            var result = new List<string>();

            SqlConnectionStringBuilder.InitialCatalog = databaseName;

            try
            {
                await SqlReader.ReadLineByLine(ResourcenManager.GetMerkmalDScript(),
                    SqlConnectionStringBuilder.ConnectionString,
                    reader =>
                    {
                        // Fields are read with GetValue so any column type formats into the text.
                        result.Add($"[Id: {reader.GetValue(reader.GetOrdinal("ID"))}, IdMerkmal: {reader.GetValue(reader.GetOrdinal("IdMerkmal"))}, Kürzel: {reader.GetValue(reader.GetOrdinal("Kuerzel"))}, Bezeichnung: {reader.GetValue(reader.GetOrdinal("Bezeichnung"))}]");
                    },
                    CancellationToken);
            }
            catch (Exception ex)
            {
                Result.Errors.Add("Die MerkmalD-Tabelle existiert nicht, bzw. konnte nicht geöffnet werden: " + ex.Message);
                return;
            }

            if (result.Any())
            {
                // Entries are separated by ";" within the single error.
                Result.Errors.Add($"Die Tabelle MerkmalD besitzt doppelte Kürzel: {String.Join(";", result)}");
            }
        }

        /// <summary>
        /// Same pattern as the other table checks: query errors end the check, returned address
        /// types are listed in one error.
        /// </summary>
        public async Task CheckAdressKeys(string databaseName)
        {
            var result = new List<string>();

            SqlConnectionStringBuilder.InitialCatalog = databaseName;

            try
            {
                await SqlReader.ReadLineByLine(ResourcenManager.GetAdressKeysScript(),
                    SqlConnectionStringBuilder.ConnectionString,
                    reader =>
                    {
                        result.Add($"{reader.GetString(reader.GetOrdinal("Adresstyp"))}");
                    }, CancellationToken);
            }
            catch (Exception ex)
            {
                Result.Errors.Add("Die Adress-Tabelle existiert nicht, bzw. konnte nicht geöffnet werden: " + ex.Message);
                return;
            }

            if (result.Any())
            {
                // Each key goes on its own line, indented by four spaces.
                Result.Errors.Add($"Die Tabelle Adress besitzt mehrfach vergebene Schlüssel:\r\n    {String.Join("\r\n    ", result)}");
            }
        }

        /// <summary>
        /// Runs three duplicate-usage queries in a fixed order, reusing one list and adding one
        /// error per query that returns rows.
        /// </summary>
        public async Task CheckOldMaskedit(string databaseName)
        {
            var result = new List<string>();

            SqlConnectionStringBuilder.InitialCatalog = databaseName;

            // Uses the ReadSql overload that formats Kuerzel and Programmklasse; the catalog was
            // set just above.
            await ReadSql(ResourcenManager.GetMaskeditUserScript(), withSection: false, result);
            if (result.Any())
            {
                Result.Errors.Add($"Folgende Benutzerableitungen (Maskedit-Tabelle, Datenbank {databaseName}) werden mehrfach genutzt: {String.Join(",", result)}");
                // Clearing keeps the entries of one query out of the next query's error.
                result.Clear();
            }

            await ReadSql(ResourcenManager.GetMaskeditRibbonScript(), withSection: false, result);
            if (result.Any())
            {
                Result.Errors.Add($"Folgende Hauptmenüeinstellungen (Maskedit-Tabelle, Datenbank {databaseName}) werden mehrfach genutzt: {String.Join(",", result)}");
                result.Clear();
            }

            // Only the global events query includes the section, giving entries like "[K (P):S]".
            await ReadSql(ResourcenManager.GetMaskeditGlobalEventsScript(), withSection: true, result);
            if (result.Any())
            {
                Result.Errors.Add($"Folgende globale Toolboxereignisse (Maskedit-Tabelle, Datenbank {databaseName}) werden mehrfach genutzt: {String.Join(",", result)}");
                result.Clear();
            }
        }

        /// <summary>
        /// Adds one hint per returned row; there is no try here, so a query error propagates to the
        /// caller.
        /// </summary>
        public async Task CheckComputedColumns(string databaseName)
        {
            SqlConnectionStringBuilder.InitialCatalog = databaseName;

            await SqlReader.ReadLineByLine(ResourcenManager.GetComputedColumnsScript(),
                SqlConnectionStringBuilder.ConnectionString,
                reader =>
                {
                    // BlobKey is read with GetValue and printed as is.
                    Result.Hints.Add($"Die Tabelle mit dem Kürzel {reader.GetValue(reader.GetOrdinal("BlobKey"))} enthält berechnete Spalten.");
                }, CancellationToken);
        }

        /// <summary>
        /// For each foreign key of the standard table, finds rows whose foreign fields are set but
        /// have no matching row in the primary table, and lists their key values.
        /// </summary>
        public async Task CheckForInvalidForeignKeys(Database database, Tabelle currentTable, List<ModelColumnInformation> tableColumns)
        {
            if (currentTable.FremdschluesselList.Count == 0)
            {
                return;
            }

            // Builds the aliased key select list and returns the matching field names through
            // primaryFields for PrimaryFieldValues.
            var selectFields = GetSqlSelectPrimaryFields(currentTable, tableColumns,
                out var primaryFields);
            if (string.IsNullOrWhiteSpace(selectFields))
            {
                // current table is view definition
                return;
            }

            try
            {
                foreach (var fremdSchluessel in currentTable.FremdschluesselList)
                {
                    var query = new StringBuilder();

                    // Inactive keys are skipped unless CheckPotentialForeignKeys is set.
                    if (fremdSchluessel.Inaktiv && !CheckPotentialForeignKeys)
                    {
                        // do NOT process inactive foreign key
                        continue;
                    }

                    // The left outer join keeps every row of the current table, with NULLs on the
                    // primary side when no partner exists.
                    query.AppendLine($"SELECT {selectFields} FROM {currentTable.Name} LEFT OUTER JOIN {fremdSchluessel.Primaertabelle} ON");
                    var ersterEintrag = true;
                    // The first pair gets no prefix and each later pair starts with AND, e.g.
                    // "[Auftrag].[Kunde] = [Kunden].[Nr]" followed by "AND [Auftrag].[Filiale] =
                    // [Kunden].[Filiale]".
                    fremdSchluessel.Feldpaare.ForEach(delegate (Feldpaar feldpaar)
                    {
                        query.AppendLine(
                            $"{(ersterEintrag ? String.Empty : "AND")} [{currentTable.Name}].[{feldpaar.Fremdfeld}] = [{fremdSchluessel.Primaertabelle}].[{feldpaar.Primaerfeld}]");
                        ersterEintrag = false;
                    });

                    // The name is taken from the live database, so a primary table that does not
                    // exist there falls back to the suffix rule below.
                    var primaerTabelleInDb = database.Tables.FirstOrDefault(x => x.Name == fremdSchluessel.Primaertabelle)?.Name;

                    var standardXmlPrimaerTabelle = string.IsNullOrWhiteSpace(primaerTabelleInDb)
                        ? null
                        : StandardXmlManager.GetTableDatabaseSchema(primaerTabelleInDb);

                    // For a known primary table the id name comes from GetTableIdName; otherwise
                    // it is the table name plus "_ID", e.g. "Kunden_ID".
                    var id = standardXmlPrimaerTabelle != null
                        ? GetTableIdName(standardXmlPrimaerTabelle.Tabelle)
                        : AddIdSuffix(fremdSchluessel.Primaertabelle);

                    // A NULL id on the primary side marks a row without a partner.
                    query.AppendLine($" WHERE [{fremdSchluessel.Primaertabelle}].[{id}] IS NULL");
                    // Rows whose foreign fields are NULL reference nothing and are excluded.
                    fremdSchluessel.Feldpaare.ForEach(feldpaar =>
                    {
                            query.AppendLine(
                            $" AND [{currentTable.Name}].[{feldpaar.Fremdfeld}] IS NOT NULL");
                    });

                    // An empty result text means every reference resolved.
                    var errorText = await PrimaryFieldValues(query.ToString(), primaryFields);

                    if (!String.IsNullOrWhiteSpace(errorText))
                    {
                        var text = new StringBuilder();
                        var fremdfeldList = String.Join(", ", fremdSchluessel.Feldpaare.Select(x => x.Fremdfeld));
                        var primaerfeldList = String.Join(", ", fremdSchluessel.Feldpaare.Select(x => x.Primaerfeld));
                        text.AppendLine(
                            $"Folgende Datensätze der Tabelle \"{currentTable.Name}\" (Feld(er) \"{fremdfeldList}\") referenzieren auf nicht vorhandene Datensätze in der Tabelle \"{fremdSchluessel.Primaertabelle}\" (Feld(er) \"{primaerfeldList}\":");
                        text.Append(errorText);

                        // Findings for inactive keys only appear when CheckPotentialForeignKeys is
                        // set and are reported as warnings.
                        if (fremdSchluessel.Inaktiv)
                        {
                            Result.Warnings.Add(text.ToString());
                        }
                        else
                        {
                            Result.Errors.Add(text.ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The try surrounds the whole loop, so an exception also skips the remaining
                // foreign keys of this table.
                Result.Errors.Add($"ERROR in {currentTable.Name}: {e.Message}");
            }
        }

        /// <summary>
        /// Returns the SELECT list of key columns, each aliased as the prefix from Constants plus a
        /// running number from 1, and sets primaryFields to the field names in the same order; an
        /// empty string is returned when no key field exists in the table.
        /// </summary>
        private string GetSqlSelectPrimaryFields(Tabelle currentTable, List<ModelColumnInformation> tableColumns,
            out List<string> primaryFields)
        {
            primaryFields = new List<string>();
            var selectFieldList = new List<string>();

            string tableIdName = GetTableIdName(currentTable);
            var result = string.Empty;

            // The table's id field, from GetTableIdName, comes first if the standard table defines
            // it.
            if (currentTable.Felder.Items.Any(x => x.Name == tableIdName))
            {
                selectFieldList.Add(tableIdName);
                // With id field Artikel_ID this gives "[Artikel].[Artikel_ID] AS [" plus the
                // prefix and "1]".
                result = $"[{currentTable.Name}].[{tableIdName}] AS [{Constants.PrimaerfeldPraefix}{selectFieldList.Count}]";
            }

            primaryFields = tableColumns.Where(x => x.IsPrimary || x.IsIdentity)
                .Select(x => $"{x.Name}").ToList();

            // Without primary or identity columns in the model, only the id field (if any) is
            // used.
            if (primaryFields.Count < 1)
            {
                primaryFields = selectFieldList;
                return result;
            }

            // Only key columns that are fields of the standard table are added, each with the next
            // number, separated by ", ".
            primaryFields.ForEach(primaryFieldName =>
            {
                if (currentTable.Felder.Items.Any(x => x.Name == primaryFieldName))
                {
                    selectFieldList.Add(primaryFieldName);
                    result =
                        $"{result}{(string.IsNullOrEmpty(result) ? String.Empty : ", ")}[{currentTable.Name}].[{primaryFieldName}] AS [{Constants.PrimaerfeldPraefix}{selectFieldList.Count}]";
                }
            });

            // Replaces the raw list so that position i in primaryFields matches alias number i +
            // 1.
            primaryFields = selectFieldList;

            return result;
        }

        /// <summary>
        /// Retrieve the name of the ID column from the standard xml or by using a default placeholder
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private string GetTableIdName(Tabelle table)
        {
            // Falls back to the table name plus "_ID" when ViewIDFeld is empty or whitespace.
            var standardXmlDatabaseSchema = StandardXmlManager.GetTableDatabaseSchema(table.Name);
            return string.IsNullOrWhiteSpace(standardXmlDatabaseSchema.Tabelle.ViewIDFeld)
                ? AddIdSuffix(table.Name)
                : standardXmlDatabaseSchema.Tabelle.ViewIDFeld;
        }

        /// <summary>
        /// Appends "_ID", e.g. "Kunden" becomes "Kunden_ID".
        /// </summary>
        private string AddIdSuffix(string text)
        {
            return $"{text}_ID";
        }

        /// <summary>
        /// Turns each result row into one indented line listing the key values by their aliases,
        /// e.g. "    Artikel_ID: [5], Nummer: [A1]".
        /// </summary>
        private async Task<string> PrimaryFieldValues(string query, List<string> primaryFields)
        {
            var result = new StringBuilder();
            await SqlReader.ReadLineByLine(query, SqlConnectionStringBuilder.ConnectionString, reader =>
            {
                for (int i = 0; i < primaryFields.Count; i++)
                {
                    // The first value of a line gets a four-space indent and the rest a comma
                    // separator.
                    result.Append(i == 0 ? "    " : ", ");
                    // Alias numbers start at 1, so field i is read from prefix + (i + 1) as built
                    // in GetSqlSelectPrimaryFields.
                    var value = reader.GetValue(reader.GetOrdinal(Constants.PrimaerfeldPraefix + (i + 1)));
                    result.Append($"{primaryFields[i]}: [{value}]");
                }
                result.AppendLine();
            }, CancellationToken);
            return result.ToString();
        }

        /// <summary>
        /// Runs a query and returns one "ID: value - text" message per row, using the first column
        /// as the id.
        /// </summary>
        private async Task<List<string>> ReadSql(string query, string messageText)
        {
            var messages = new List<string>();
            // An empty script means no check applies and returns an empty list without querying.
            if (string.IsNullOrEmpty(query))
            {
                return messages;
            }
            try
            {
                await SqlReader.ReadLineByLine(query, SqlConnectionStringBuilder.ConnectionString,
                reader =>
                {
                    messages.Add($"ID: {reader.GetValue(0)} - {messageText}");
                }, CancellationToken);
            }
            catch (Exception ex)
            {
                // The failing query text is added to the error so it can be reproduced.
                Result.Errors.Add($"ERROR: {ex.Message} bei {query}");
            }
            return messages;
        }

        /// <summary>
        /// Only runs the length query when the live column allows more characters than the
        /// standard, e.g. standard 50 and live 100.
        /// </summary>
        private async Task<List<string>> CheckDataTypeConflicts_String(string indexColumn, string tableName,
            ModelColumnInformation standardXmlColumn, Column column)
        {
            var messages = new List<string>();

            // If the live column is not longer, stored values cannot exceed the standard length.
            if (standardXmlColumn.MaximumLength < column.MaxLength)
            {
                messages.AddRange(await ReadSql(ResourcenManager.GetFieldsLongerThenScript(indexColumn, tableName,
                        standardXmlColumn.Name, standardXmlColumn.MaximumLength.ToString()),
                    $"Der Text im Feld '{standardXmlColumn.Name}' darf maximal {standardXmlColumn.MaximumLength} Zeichen lang sein"));
            }

            return messages;
        }

        /// <summary>
        /// Checks decimals against the standard precision and scale; forceExecution lets the
        /// Decimal-to-Money case run it regardless of the live column.
        /// </summary>
        private async Task<List<string>> CheckDataTypeConflicts_DecimalWithFixedPoint(string indexColumn,
            string tableName, ModelColumnInformation standardXmlColumn, Column column,
            bool forceExecution = false)
        {
            var messages = new List<string>();

            // Runs when forced or when the live precision or scale exceeds the standard.
            if (forceExecution ||
                standardXmlColumn.MaximumLength < column.NumericPrecision ||
                standardXmlColumn.NumberOfDigits < column.NumericScale)
            {
                // The number of nines is precision minus scale, e.g. MaximumLength 10 and
                // NumberOfDigits 2 give "99999999".
                var value = new string('9',
                    standardXmlColumn.MaximumLength - standardXmlColumn.NumberOfDigits);

                // The bound is passed as that string repeated around a dot, e.g.
                // "99999999.99999999", along with precision and scale.
                messages.AddRange(await ReadSql(
                    ResourcenManager.GetFieldsGreaterThanWithFixedPointScript(indexColumn, tableName,
                        standardXmlColumn.Name, value + "." + value, standardXmlColumn.MaximumLength,
                        standardXmlColumn.NumberOfDigits),
                    $"Im Feld '{standardXmlColumn.Name}' wird ein Wert mit maximal {standardXmlColumn.MaximumLength} Ziffern inklusive {standardXmlColumn.NumberOfDigits} Nachkommastellen erwartet"));
            }

            return messages;
        }

        /// <summary>
        /// Handles a standard SmallInt stored live as INT, MONEY or DECIMAL; other live types
        /// return no message.
        /// </summary>
        private async Task<List<string>> CheckDataTypeConflicts_SmallInt(string indexColumn, string tableName,
            ModelColumnInformation standardXmlColumn, Column column)
        {
            var messages = new List<string>();
            var sqlDataType = string.Empty;

            var sqlType = column.DataType.ToUpper();

            // For INT and MONEY the type argument stays empty; for a wide DECIMAL it is
            // "SmallInt".
            switch (sqlType)
            {
                case "INT":
                case "MONEY":
                    break;
                case "DECIMAL":
                    {
                        // decimal(4,0) holds at most 9999 and fits, so it is skipped; decimal(5,0)
                        // or any scale above 0 is checked.
                        if (column.NumericPrecision > 4 || column.NumericScale > 0)
                        {
                            sqlDataType = "SmallInt";
                        }
                        else
                        {
                            return messages;
                        }

                        break;
                    }
                default:
                    return messages;
            }

            // The range is taken from Int16, from -32768 to 32767.
            messages.AddRange(await ReadSql(
                ResourcenManager.GetFieldsOutsideRangeScript(indexColumn, tableName, standardXmlColumn.Name,
                    $"{Int16.MinValue}", $"{Int16.MaxValue}", sqlDataType, false),
                $"Im Feld '{standardXmlColumn.Name}' wird ein Wert zwischen {Int16.MinValue} und {Int16.MaxValue} erwartet"));

            return messages;
        }

        /// <summary>
        /// Handles a standard TinyInt stored live as MONEY, INT, SMALLINT or DECIMAL, checking
        /// against the range 0 to 255.
        /// </summary>
        private async Task<List<string>> CheckDataTypeConflicts_TinyInt(string indexColumn, string tableName,
            ModelColumnInformation standardXmlColumn, Column column)
        {
            var messages = new List<string>();
            var sqlDataType = string.Empty;

            var sqlType = column.DataType.ToUpper();

            switch (sqlType)
            {
                // MONEY passes "TinyInt" as type argument, while INT and SMALLINT pass an empty
                // string.
                case "MONEY":
                    sqlDataType = "TinyInt";
                    break;
                case "INT":
                case "SMALLINT":
                    break;
                case "DECIMAL":
                    {
                        // decimal(2,0) holds at most 99, which fits TinyInt.
                        if (column.NumericPrecision > 2 || column.NumericScale > 0)
                        {
                            sqlDataType = "TinyInt";
                        }
                        else
                        {
                            return messages;
                        }

                        break;
                    }
                default:
                    return messages;
            }

            // Byte limits give the bounds 0 and 255 in both the query and the message.
            messages.AddRange(await ReadSql(
                ResourcenManager.GetFieldsOutsideRangeScript(indexColumn, tableName, standardXmlColumn.Name,
                    $"{Byte.MinValue}", $"{Byte.MaxValue}", sqlDataType, false),
                $"Im Feld '{standardXmlColumn.Name}' wird ein Wert zwischen {Byte.MinValue} und {Byte.MaxValue} erwartet"));
            return messages;
        }

        /// <summary>
        /// Handles a standard Int stored live as DECIMAL or MONEY; other live types return no
        /// message.
        /// </summary>
        private async Task<List<string>> CheckDataTypeConflicts_Int(string indexColumn, string tableName,
            ModelColumnInformation standardXmlColumn, Column column)
        {
            var messages = new List<string>();

            var sqlType = column.DataType.ToUpper();

            switch (sqlType)
            {
                case "DECIMAL":
                    // decimal(9,0) fits an Int and is skipped; decimal(10,0) or any scale is
                    // checked.
                    if (!(column.NumericPrecision > 9 || column.NumericScale > 0))
                    {
                        return messages;
                    }

                    break;
                case "MONEY":
                    break;
                default:
                    return messages;
            }

            // Bounds come from Int32, and the type argument is always "Int" here.
            messages.AddRange(await ReadSql(
                ResourcenManager.GetFieldsOutsideRangeScript(indexColumn, tableName, standardXmlColumn.Name,
                    $"{Int32.MinValue}", $"{Int32.MaxValue}", "Int", false),
                $"Im Feld '{standardXmlColumn.Name}' wird ein Wert zwischen {Int32.MinValue} und {Int32.MaxValue} erwartet"));

            return messages;
        }

        /// <summary>
        /// Handles a standard Decimal stored live as SMALLINT, INT, MONEY or FLOAT; any other live
        /// type returns no message.
        /// </summary>
        private async Task<List<string>> CheckDataTypeConflicts_Decimal(string indexColumn, string tableName,
            ModelColumnInformation standardXmlColumn, Column column)
        {
            var messages = new List<string>();

            var sqlType = column.DataType.ToUpper();

            // Checks integer columns only when the standard allows fewer integer digits than the
            // type can hold, e.g. MaximumLength 6 and NumberOfDigits 2 give 4 digits, below 5 for
            // SMALLINT.
            if ((sqlType == "SMALLINT" && standardXmlColumn.MaximumLength - standardXmlColumn.NumberOfDigits < 5) ||
                (sqlType == "INT" && standardXmlColumn.MaximumLength - standardXmlColumn.NumberOfDigits < 10))
            {
                // With 4 integer digits the largest allowed absolute value is "9999".
                string maxAbsoluteValue = new string('9',
                    standardXmlColumn.MaximumLength - standardXmlColumn.NumberOfDigits);

                messages.AddRange(await ReadSql(
                    ResourcenManager.GetFieldsAbsoluteValueIsGreaterThanScript(indexColumn, tableName,
                        standardXmlColumn.Name, maxAbsoluteValue),
                    $"Im Feld '{standardXmlColumn.Name}' wird maximal der absolute Wert {maxAbsoluteValue}"));

                return messages;
            }

            if (sqlType == "MONEY")
            {
                // For MONEY the check is forced when the standard has fewer than 15 integer digits
                // or fewer than 4 decimals, e.g. decimal(18,4) with 14 integer digits.
                if ((standardXmlColumn.MaximumLength - standardXmlColumn.NumberOfDigits) <

                    15 ||
                    standardXmlColumn.NumberOfDigits < 4)
                {
                    messages.AddRange(await CheckDataTypeConflicts_DecimalWithFixedPoint(indexColumn, tableName,
                        standardXmlColumn, column, forceExecution: true));
                }

                return messages;
            }

            // FLOAT values are checked against the same nines bound on both sides of the dot, plus
            // the number of decimals.
            if (sqlType == "FLOAT")
            {
                var maxAbsoluteWithDecimalValue = new string('9',
                    standardXmlColumn.MaximumLength - standardXmlColumn.NumberOfDigits);

                // For decimal(8,3) this gives "99999.99999".
                maxAbsoluteWithDecimalValue =
                    maxAbsoluteWithDecimalValue + "." +
                    maxAbsoluteWithDecimalValue;

                messages.AddRange(await ReadSql(
                    ResourcenManager.GetFieldsAbsoluteValueIsGreaterThan_FloatScript(indexColumn, tableName,
                        standardXmlColumn.Name, maxAbsoluteWithDecimalValue, standardXmlColumn.MaximumLength,
                        standardXmlColumn.NumberOfDigits),
                    $"Im Feld '{standardXmlColumn.Name}' wird maximal der absolute Wert {maxAbsoluteWithDecimalValue} mit maximal {standardXmlColumn.NumberOfDigits} Nachkommastellen erwartet"));

                return messages;
            }

            return messages;
        }

        /// <summary>
        /// Handles a standard Money stored live as FLOAT or DECIMAL; other live types return no
        /// message.
        /// </summary>
        private async Task<List<string>> CheckDataTypeConflicts_Currency(string indexColumn, string tableName,
            ModelColumnInformation standardXmlColumn, Column column)
        {
            var messages = new List<string>();
            // These bounds are passed as text to the script and repeated in the message.
            var minValue = "-922337203685477.5807";
            var maxValue = "922337203685477.5807";

            string query;

            var sqlType = column.DataType.ToUpper();

            switch (sqlType)
            {
                case "FLOAT":
                    query = ResourcenManager.GetFieldsOutsideRangeScript(indexColumn, tableName, standardXmlColumn.Name,
                        minValue, maxValue, "money", targetIsFloat: true);
                    break;
                case "DECIMAL":
                    {
                        // decimal(14,4) or narrower is skipped; more precision or more than 4
                        // decimals is checked.
                        if (column.NumericPrecision > 14 || column.NumericScale > 4)
                        {
                            query = ResourcenManager.GetFieldsOutsideRangeScript(indexColumn, tableName,
                                standardXmlColumn.Name,
                                minValue, maxValue, "money", targetIsFloat: false);
                        }
                        else
                        {
                            return messages;
                        }

                        break;
                    }
                default:
                    return messages;
            }

            messages.AddRange(await ReadSql(query,
                $"Im Feld '{standardXmlColumn.Name}' wird ein Wert zwischen {minValue} und {maxValue} erwartet"));

            return messages;
        }

        /// <summary>
        /// Delegates to a separate checker that reports into the same Result.
        /// </summary>
        public async Task CheckOldRechteverwaltung(string databaseName, IReadOnlyList<Table> allTables)
        {
            // The checker gets the current builder, so it starts from the catalog the last check
            // set.
            var rechteverwaltungChecker = new RechteverwaltungChecker(Result, SqlReader, SqlConnectionStringBuilder);
            await rechteverwaltungChecker.CheckRechteverwaltung(databaseName, allTables, CancellationToken);
        }
    }
}
