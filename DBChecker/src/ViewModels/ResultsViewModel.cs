/*
 * Runs a check over the selected databases in two passes and gathers the findings into one
 * CheckResult per database. StartCheck first reads each database's tables and structure and runs
 * the database-level checks, then calls CheckTables to walk every table through its blobkey lookup
 * and the per-table checks. Findings arrive two ways: the check manager writes into whatever
 * CheckManager.Result points at, while the wrappers here add by database name through
 * AddResultItem. NOT NULL violations collect ErrorRecords, which are handed to InvokeDeleteDialog
 * after the run. SaveProtocol writes the log and the three finding lists to text files, zips them
 * and removes the temporary folder.
 */
using DBChecker.Interfaces;
using DBChecker.Models;
using Microsoft.Win32;
using IxveNor.StandardXmlReader.Generator;
using IxveNor.StandardXmlReader.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace DBChecker.ViewModels
{
    /// <summary>
    /// Runs the checks over the selected databases, collects errors, warnings and hints per
    /// database, keeps the progress and counters for the view, and writes the report archive.
    /// </summary>
    public class ResultsViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts at 1 and is decremented after all tables are counted, so ProgressMax ends equal
        /// to the total table count; e.g. 1 + 40 + 25 - 1 = 65.
        /// </summary>
        private int _progressMax { get; set; } = 1;
        /// <summary>
        /// Starts as "Abbrechen"; IsCheckComplete switches it to "Beenden", and nothing here sets
        /// it back.
        /// </summary>
        private string _buttonText = "Abbrechen";
        private bool _isCheckComplete;
        private int _errorCount;
        private int _warningCount;
        private int _hintCount;

        /// <summary>
        /// Lookup source for blobkeys, column definitions, schemas and SQL scripts, queried by
        /// table name in CheckTables.
        /// </summary>
        private IStandardXmlManager StandardXmlManager { get; set; }

        /// <summary>
        /// Supplies the selected database names and the table reading, and receives the
        /// cancellation token in StartCheck.
        /// </summary>
        private IDatabaseManager DatabaseManager { get; set; }

        /// <summary>
        /// Filled only through AddLogEntry; SaveProtocol writes each entry as one line of the
        /// history file.
        /// </summary>
        public ObservableCollection<string> LogEntries { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// One entry per selected database, added in the first pass; every later lookup takes the
        /// first entry whose DatabaseName matches.
        /// </summary>
        public ObservableCollection<CheckResult> Results { get; } = new ObservableCollection<CheckResult>();

        /// <summary>
        /// Receives the current database's result through its Result property before each
        /// database's checks.
        /// </summary>
        private ICheckManager CheckManager { get; set; }

        /// <summary>
        /// Raised in StartCheck as tables are counted, so the view's progress bar gets its final
        /// maximum only after the first pass.
        /// </summary>
        public int ProgressMax
        {
            get => _progressMax;
            set
            {
                _progressMax = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Counts finished tables; CheckTables increments it on every path a table can take.
        /// </summary>
        private int _progressValue { get; set; }

        public int ProgressValue
        {
            get => _progressValue;
            set
            {
                _progressValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Setting it to true also switches ButtonText, while setting it to false leaves the label
        /// unchanged.
        /// </summary>
        public bool IsCheckComplete
        {
            get => _isCheckComplete;
            set
            {
                _isCheckComplete = value;

                if (value)
                {
                    ButtonText = "Beenden";
                }

                OnPropertyChanged();
            }
        }

        public string ButtonText
        {
            get => _buttonText;
            set
            {
                _buttonText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Incremented by Errors_CollectionChanged and not reset in StartCheck, so a second run on
        /// this instance adds to the earlier count.
        /// </summary>
        public int ErrorCount
        {
            get => _errorCount;
            set
            {
                _errorCount = value;
                OnPropertyChanged();
            }
        }

        public int WarningCount
        {
            get => _warningCount;
            set
            {
                _warningCount = value;
                OnPropertyChanged();
            }
        }

        public int HintCount
        {
            get => _hintCount;
            set
            {
                _hintCount = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Decides whether StartCheck raises InvokeDeleteDialog after the run.
        /// </summary>
        private bool HasNotNullViolation { get; set; }

        /// <summary>
        /// Gathers records from every NOT NULL violation across all databases and tables.
        /// </summary>
        private List<ErrorRecord> ErrorRecords { get; } = new List<ErrorRecord>();

        /// <summary>
        /// Handlers receive the ErrorRecords list itself, not a copy, and only when
        /// HasNotNullViolation is set.
        /// </summary>
        public event Action<List<ErrorRecord>> InvokeDeleteDialog;

        public ResultsViewModel(IStandardXmlManager standardXmlManager, IDatabaseManager databaseManager, ICheckManager checkManager)
        {
            StandardXmlManager = standardXmlManager;
            DatabaseManager = databaseManager;

            CheckManager = checkManager;
            // Copied once at construction, so the check manager uses the connection and flag set
            // before this view model was created.
            CheckManager.SetSqlConnectionStringBuilder(DatabaseManager.GetConnectionStringBuilder());
            CheckManager.CheckPotentialForeignKeys = DatabaseManager.CheckPotentialForeignKeys;
        }

        /// <summary>
        /// Two passes: first every database is read and prepared so the total table count is known
        /// for the progress bar, then each one's tables are checked.
        /// </summary>
        public async Task StartCheck(System.Threading.CancellationToken token)
        {
            // The same token goes to the database manager here and to the check manager for each
            // database below.
            DatabaseManager.CancellationToken = token;
            ProgressValue = 0;
            // New Database objects are built from the names; ReadDatabaseTables fills their
            // Tables, which the second pass reuses.
            var selectedDatabases = DatabaseManager.SelectedDatabaseNames.Select(x => new Database(x)).ToList();

            foreach (var database in selectedDatabases)
            {
                var result = new CheckResult
                {
                    DatabaseName = database.Name
                };
                // The counters only grow on Add events, so they total the items over all
                // databases.
                result.Errors.CollectionChanged += Errors_CollectionChanged;
                result.Warnings.CollectionChanged += Warnings_CollectionChanged;
                result.Hints.CollectionChanged += Hints_CollectionChanged;

                // The check manager writes findings into whichever result is current, so it must
                // be set before the checks on each database.
                CheckManager.Result = result;
                CheckManager.CancellationToken = token;

                Results.Add(result);
                var success = await DatabaseManager.ReadDatabaseTables(database);
                if (!success)
                {
                    AddLogEntry($"Sie haben nicht genügend Datenbankrechte, um die Datenbanktabellen auslesen zu können.");
                    // The database keeps its (empty) result entry but is not counted in
                    // ProgressMax and has no tables for the second pass.
                    continue;
                }

                // Runs against the result set just above, so its findings land in this database's
                // entry.
                await CheckManager.CheckCompatibilityLevel(database);

                // Code and version string are handed over as a pair and have to be changed
                // together.
                var versionCode = 42398;
                var versionNumber = "22.3.8";
                // Databases with this prefix are held to a lower minimum table version than the
                // others.
                if (database.Name.StartsWith("SL_LCH", StringComparison.OrdinalIgnoreCase))
                {
                    versionCode = 42369;
                    versionNumber = "22.2.0";
                }

                await CheckManager.CheckTablesMinVersion(versionCode, versionNumber, database);
                await CheckManager.CheckForeignTrigger();

                AddLogEntry("Lade Tabellenstrukturen...");
                // Structures are loaded in the first pass so Tables.Count is final before it is
                // added to ProgressMax.
                await DatabaseManager.ReadDatabaseTablesStructure(database);
                ProgressMax += database.Tables.Count;
                AddLogEntry("Tabellenstrukturen geladen");
            }

            // Takes back the initial 1; if no database could be read, ProgressMax ends at 1 - 1 =
            // 0.
            ProgressMax--;

            foreach (var database in selectedDatabases)
            {
                // Reference the correct result
                CheckManager.Result = Results.First(x => x.DatabaseName == database.Name);

                await CheckTables(database);
            }

            // Reached only after the second pass finished for every database.
            IsCheckComplete = true;
            AddLogEntry($"Datenbankprüfung abgeschlossen.");

            // Offered only after all databases are done, with the records from every database at
            // once.
            if (HasNotNullViolation)
            {
                InvokeDeleteDialog?.Invoke(ErrorRecords);
            }
        }

        /// <summary>
        /// Ends a cancelled run: the completion flag switches the button label and progress drops
        /// to zero, while results gathered so far stay in Results.
        /// </summary>
        public void ResetAfterCancellation()
        {
            IsCheckComplete = true;
            ProgressValue = 0;
            AddLogEntry($"Datenbankprüfung wurde abgebrochen. Eventuell besitzt der angemeldete Benutzer nicht genügend Datenbankrechte.");
        }

        /// <summary>
        /// Asks for the target zip path; any exception while writing is shown in a message box
        /// instead of being thrown to the caller.
        /// </summary>
        public void SaveProtocol()
        {
            var saveFileDlg = new SaveFileDialog
            {
                Filter = "Zip-Dateien|*.zip",
                FileName = "DB-Checker Protokoll.zip"
            };

            var result = saveFileDlg.ShowDialog();
            // GetValueOrDefault treats a null dialog result like a cancel, so nothing is written.
            if (!result.GetValueOrDefault())
            {
                return;
            }

            // The report files are written into a temporary folder that is zipped as a whole and
            // then deleted, so any other file in that folder also ends up in the archive.
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                + "\\IxveNor\\DbChecker\\";
            // Because the folder itself is zipped, these four files sit at the root of the
            // archive.
            var dbVerlaufPath = appDataPath + "DB_Verlauf.txt";
            var errorsPath = appDataPath + "DB_Fehler.txt";
            var warningsPath = appDataPath + "DB_Warnungen.txt";
            var hintPath = appDataPath + "DB_Hinweise.txt";

            // One builder serves all four files and is cleared after each write so the contents do
            // not run together.
            var stringBuilder = new StringBuilder();
            try
            {
                if (!Directory.Exists(appDataPath))
                {
                    Directory.CreateDirectory(appDataPath);
                }

                // Verlauf
                foreach (var logEntry in LogEntries)
                {
                    stringBuilder.Append(logEntry + Environment.NewLine);
                }
                // WriteAllText replaces any file of the same name left from an earlier save.
                File.WriteAllText(dbVerlaufPath, stringBuilder.ToString());
                stringBuilder.Clear();

                //Fehler
                foreach (var checkResult in Results)
                {
                    // Each database section starts with an empty line followed by its name, e.g. a
                    // blank line then "Datenbank: SL_A".
                    stringBuilder.Append(Environment.NewLine + $"Datenbank: {checkResult.DatabaseName}" + Environment.NewLine);
                    if (checkResult.Errors.Any())
                    {
                        foreach (var error in checkResult.Errors)
                        {
                            // Each error string is written as its own line under its database's
                            // heading.
                            stringBuilder.Append(error + Environment.NewLine);
                        }
                    }
                    else
                    {
                        stringBuilder.Append("Keine Fehler" + Environment.NewLine);
                    }
                }
                File.WriteAllText(errorsPath, stringBuilder.ToString());
                stringBuilder.Clear();

                //Warnungen
                foreach (var checkResult in Results)
                {
                    stringBuilder.Append(Environment.NewLine + $"Datenbank: {checkResult.DatabaseName}" + Environment.NewLine);
                    if (checkResult.Warnings.Any())
                    {
                        foreach (var warning in checkResult.Warnings)
                        {
                            // Multi-line warnings built with AppendLine already end in a line
                            // break, so this adds an empty line after them.
                            stringBuilder.Append(warning + Environment.NewLine);
                        }
                    }
                    else
                    {
                        stringBuilder.Append("Keine Warnungen" + Environment.NewLine);
                    }
                }
                File.WriteAllText(warningsPath, stringBuilder.ToString());
                stringBuilder.Clear();

                //Hinweise
                foreach (var checkResult in Results)
                {
                    stringBuilder.Append(Environment.NewLine + $"Datenbank: {checkResult.DatabaseName}" + Environment.NewLine);
                    // Unlike errors and warnings, a database with no hints gets no placeholder
                    // line.
                    foreach (var hint in checkResult.Hints)
                    {
                        stringBuilder.Append(hint + Environment.NewLine);
                    }
                }
                // Last file; the builder is not used again, so it is not cleared.
                File.WriteAllText(hintPath, stringBuilder.ToString());

                // CreateFromDirectory throws if the target file exists, so an existing file the
                // user chose to overwrite is removed first.
                if (File.Exists(saveFileDlg.FileName))
                {
                    File.Delete(saveFileDlg.FileName);
                }

                ZipFile.CreateFromDirectory(appDataPath, saveFileDlg.FileName);

                // Delete Folder
                if (Directory.Exists(appDataPath))
                {
                    // Removes the folder recursively once the archive exists; if an earlier step
                    // throws, the folder and its files are left in place.
                    Directory.Delete(appDataPath, true);
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is shown; the exception is not rethrown.
                MessageBox.Show($"Es trat ein Fehler beim Speichern des Protokolls auf: {ex.Message}", "Fehler", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Errors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                ErrorCount++;
            }
        }

        private void Warnings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                WarningCount++;
            }
        }

        private void Hints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                HintCount++;
            }
        }

        /// <summary>
        /// Dispatcher.Invoke waits until the entry is added, so it is in LogEntries when this
        /// returns; it relies on Application.Current being set.
        /// </summary>
        private void AddLogEntry(string text)
        {
            // Check steps may continue on other threads, and the collection is bound to the UI, so
            // additions are marshalled to the dispatcher thread.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                LogEntries.Add(text);
            }));
        }

        private async Task CheckTables(Database database)
        {
            // Loaded once per database and handed to every table's quoted-identifier check.
            var sqlSkripts = StandardXmlManager.GetSqlScripts();
            AddLogEntry($"Prüfe Datenbank '{database.Name}'");

            foreach (var table in database.Tables)
            {
                // The uppercased name is used for the blobkey lookup and all name comparisons, so
                // matching ignores case; the original name is kept for messages and the column and
                // schema lookups.
                var tableNameUpper = table.Name.ToUpper();
                var blobkey = StandardXmlManager.GetTableBlobkey(tableNameUpper);
                // Tables without a blobkey are either known exceptions, special tables, extra
                // tables or reported as unknown; each path advances the progress once.
                if (blobkey == null)
                {
                    if (Constants.BekannteTabellenOhneBK.Contains(tableNameUpper))
                    {
                        AddLogEntry($"Bekannte Tabelle '{table.Name}' wird ohne Prüfung übersprungen");
                        ProgressValue++;
                        continue;
                    }

                    switch (tableNameUpper)
                    {
                        case "DFM":
                            // Without a blobkey, DFM and PASSWORT get only their special check and
                            // none of the standard checks below.
                            await CheckManager.CheckDFM(database.Name);
                            ProgressValue++;
                            continue;
                        case "PASSWORT":
                            // PASSWORT with a blobkey reaches the switch at the end instead, where
                            // the same check runs after the standard ones.
                            await CheckManager.CheckOldRechteverwaltung(database.Name, database.Tables);
                            ProgressValue++;
                            continue;
                    }

                    // Compared on the uppercased name, so "Adress_Extra" is treated like
                    // "ADRESS_EXTRA".
                    if (tableNameUpper.EndsWith("_EXTRA"))
                    {
                        CheckExtraTable(table.Name, database.Name);
                        ProgressValue++;
                        continue;
                    }

                    AddLogEntry($"Tabelle '{table.Name}' ist unbekannt und wird übersprungen.");
                    // Unknown tables are reported twice: in the log and as a hint for their
                    // database.
                    AddResultItem($"Tabelle '{table.Name}' ist unbekannt und wird übersprungen.", ResultLevel.Hints, database.Name);
                    ProgressValue++;
                    continue;
                }


                // A listed table is skipped even with a blobkey, but here it is also reported as a
                // hint.
                if (Constants.BekannteTabellenOhneBK.Contains(tableNameUpper))
                {
                    AddLogEntry($"Tabelle '{table.Name}' wird ohne Prüfung übersprungen");
                    AddResultItem($"Tabelle '{table.Name}' wird ohne Prüfung übersprungen", ResultLevel.Hints, database.Name);
                    ProgressValue++;
                    continue;
                }

                // Every remaining path must increment ProgressValue exactly once per table to
                // reach ProgressMax.
                var tableColumns = StandardXmlManager.GetTableColumns(table.Name);
                var tableSchema = StandardXmlManager.GetTableDatabaseSchema(table.Name);

                // Covers both a missing and an empty column list; with no columns none of the
                // column-based checks can run.
                if (tableColumns == null || !tableColumns.Any())
                {
                    AddLogEntry($"Es existiert ein SQL-Blobkey für '{table.Name}' aber kein Tabellen-Eintrag");
                    AddResultItem($"Es existiert ein SQL-Blobkey für '{table.Name}' aber kein Tabellen-Eintrag", ResultLevel.Warnings, database.Name);

                    ProgressValue++;
                    continue;
                }

                AddLogEntry($"Prüfe Tabelle '{table.Name}'");

                // Checks called directly on CheckManager write into CheckManager.Result, which the
                // second pass in StartCheck points at this database's entry, while the wrappers
                // here add by name.
                await CheckNotNull(database, table, tableColumns);

                await CheckLineBreaks(database, table, tableColumns);

                await CheckManager.CheckQuotedIdentifier(database, table.Name, sqlSkripts);

                await CheckManager.CheckCollateErrors(database.Name, table.Name, tableColumns);

                await CheckManager.CheckFragmentedIndices(database.Name, table.Name);

                await CheckDataTypeConflicts(database, table, tableColumns);

                // These checks need the table schema; without it they are skipped silently.
                if (tableSchema != null)
                {
                    await CheckAmbiguousRecords(database, table, tableSchema);

                    await CheckManager.CheckTimeInDateFields(database.Name, table, tableSchema.Tabelle, tableColumns);

                    await CheckManager.CheckForInvalidForeignKeys(database, tableSchema.Tabelle, tableColumns);
                }

                // Table-specific checks run after the standard ones; any other name gets no extra
                // check.
                switch (tableNameUpper)
                {
                    case "MERKMALD":
                        await CheckManager.CheckMerkmalD(database.Name);
                        break;

                    case "ADRESS":
                        await CheckManager.CheckAdressKeys(database.Name);
                        break;

                    case "MASKEDIT":
                        await CheckManager.CheckOldMaskedit(database.Name);
                        break;

                    case "PASSWORT":
                        await CheckManager.CheckOldRechteverwaltung(database.Name, database.Tables);
                        break;
                }

                ProgressValue++;
            }

            // Runs once per database after all its tables.
            await CheckManager.CheckComputedColumns(database.Name);
        }

        /// <summary>
        /// The entry is found by database name on every call, taking the first match.
        /// </summary>
        private void AddResultItem(string message, ResultLevel level, string dbName)
        {
            // Messages for a database without a result entry are dropped.
            var result = Results.FirstOrDefault(x => x.DatabaseName == dbName);
            if (result == null)
            {
                return;
            }

            switch (level)
            {
                case ResultLevel.Errors:
                    result.Errors.Add(message);
                    break;
                case ResultLevel.Warnings:
                    result.Warnings.Add(message);
                    break;
                // Any level other than Errors or Warnings is recorded as a hint.
                default:
                    result.Hints.Add(message);
                    break;
            }
        }

        private void CheckExtraTable(string tableName, string dbName)
        {
            // Removes the six-character "_EXTRA" suffix; the caller only passes names ending in
            // it, e.g. "ADRESS_EXTRA" gives "ADRESS".
            var tableNameWithoutSuffix = tableName.Substring(0, tableName.Length - 6);
            // Only whether the base table has a blobkey is checked; the extra table's own columns
            // are not inspected here.
            var blobkey = StandardXmlManager.GetTableBlobkey(tableNameWithoutSuffix);
            if (blobkey == null)
            {
                AddLogEntry($"Für die Extra-Tabelle {tableName} wurde kein dazugehöriger Blobkey gefunden");
                AddResultItem($"Für die Extra-Tabelle {tableName} wurde kein dazugehöriger Blobkey gefunden", ResultLevel.Warnings, dbName);
            }
        }

        private async Task CheckDataTypeConflicts(Database database, Table table, List<ModelColumnInformation> tableColumns)
        {
            // Each returned string describes one record; all of them go into a single warning
            // whose first line names the table.
            var invalidValues = await CheckManager.CheckDataTypeConflicts(database, table, tableColumns);
            if (invalidValues.Any())
            {
                AddLogEntry($"'{table.Name}': Folgende Datensätze enthalten ungültige Werte");

                var report = new StringBuilder().AppendLine($"'{table.Name}': Folgende Datensätze enthalten ungültige Werte");
                foreach (var invalidValue in invalidValues)
                {
                    AddLogEntry(invalidValue);
                    report.AppendLine(invalidValue);
                }
                AddResultItem(report.ToString(), ResultLevel.Warnings, database.Name);
            }
        }

        private async Task CheckAmbiguousRecords(Database database, Table table, TabelleMitInfo tableSchema)
        {
            var ambiguousRecords = await CheckManager.CheckAmbiguousRecords(database, table, tableSchema);
            if (ambiguousRecords.Any())
            {
                // Only the headline becomes a warning; the individual keys go to the log alone.
                AddLogEntry($"Die Tabelle '{table.Name}' besitzt mehrfach vergebene Schlüssel");
                AddResultItem($"Die Tabelle '{table.Name}' besitzt mehrfach vergebene Schlüssel", ResultLevel.Warnings, database.Name);
                foreach (var ambiguousRecord in ambiguousRecords)
                {
                    AddLogEntry(ambiguousRecord);
                }

                // CRM_STICHWORTE gets a second warning in addition to the general one above.
                if (table.Name.ToUpper() == "CRM_STICHWORTE")
                {
                    AddLogEntry($"Die Tabelle '{table.Name}' besitzt mehrfach vergebene Schlüssel. Diese werden per Reorganisiation entfernt.");
                    AddResultItem($"Die Tabelle '{table.Name}' besitzt mehrfach vergebene Schlüssel. Diese werden per Reorganisiation entfernt.", ResultLevel.Warnings, database.Name);
                }
            }
        }

        private async Task CheckNotNull(Database database, Table table, List<ModelColumnInformation> tableColumns)
        {
            // The returned records are kept for the delete dialog, while the error entry holds
            // only the table headline.
            var list = await CheckManager.CheckInvalidNullValues(database, table, tableColumns);
            if (list.Any())
            {
                // Set once and never cleared, so a later run on this instance also opens the
                // delete dialog.
                HasNotNullViolation = true;
                AddLogEntry($"Datensätze in der Tabelle '{table.Name}' entsprechen NICHT den 'NOT NULL' Regeln!");
                AddResultItem($"Datensätze in der Tabelle '{table.Name}' entsprechen NICHT den 'NOT NULL' Regeln!", ResultLevel.Errors, database.Name);
                foreach (var item in list)
                {
                    ErrorRecords.Add(item);
                }
            }
        }

        private async Task CheckLineBreaks(Database database, Table table, List<ModelColumnInformation> tableColumns)
        {
            // Handled like the data type conflicts: each record is logged on its own line and all
            // are joined into one multi-line warning.
            var textHasLineBreaks = await CheckManager.CheckLineBreaks(database, table, tableColumns);
            if (textHasLineBreaks.Any())
            {
                AddLogEntry($"Folgende Datensätze der Tabelle '{table.Name}' enthalten ungültige Zeilenumbrüche");

                var report = new StringBuilder().AppendLine($"Folgende Datensätze der Tabelle '{table.Name}' enthalten ungültige Zeilenumbrüche");
                foreach (var textHasLineBreak in textHasLineBreaks)
                {
                    AddLogEntry(textHasLineBreak);
                    report.AppendLine(textHasLineBreak);
                }
                AddResultItem(report.ToString(), ResultLevel.Warnings, database.Name);
            }
        }
    }
}
