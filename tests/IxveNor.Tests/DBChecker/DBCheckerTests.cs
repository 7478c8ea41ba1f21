/*
 * Tests DBChecker's DatabaseManager and CheckManager against FakeSqlReader, which answers each SQL
 * script by substring match and records it, and against a sample Standard.xml loaded through
 * StandardXmlLocator. Each check reads its rows from the fake and adds German messages to the
 * Errors, Warnings and Hints lists of CheckResult, and the tests assert those lists in order.
 * Every test sets CheckManager.Result and calls SetSqlConnectionStringBuilder before it runs a
 * check. Assertions use starts, ends or fragments of the messages, so only those parts are fixed.
 */
using DBChecker.Interfaces;
using DBChecker.Manager;
using DBChecker.Models;
using IxveNor.StandardXmlReader.Generator;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace IxveNor.Tests
{
    public class DBCheckerTests
    {
        [Fact]
        public async Task CheckJobReportsTheSampleDatabaseFindings()
        {
            // The one sample Standard.xml feeds both the DatabaseManager, through a locator, and
            // the CheckManager, so both work against the same ARTIKEL definition.
            var xml = LoadSample();
            var guid = Guid.NewGuid();
            // The fake uses the earliest added answer whose key appears in a script. If a script
            // contains several keys, the order of these Answer calls decides which rows it gets.
            // The boxed types must be the ones the code under test reads with, because Row unboxes
            // strictly: for example, PRECISION is given as (byte)10, and reading it with GetInt32
            // would throw InvalidCastException.
            var reader = new FakeSqlReader()
                .Answer("[INFORMATION_SCHEMA].[TABLES]", "TABLE_NAME", new object[] { "ARTIKEL" })
                .Answer("uses_quoted_identifier", "name", new object[] { "SL_tu_ARTIKEL_Zeitstempel" }, new object[] { "tr_Fremd" })
                .Answer("[ORDINAL_POSITION]", "TABLE_NAME,COLUMN_NAME,DATA_TYPE,LEN,PRECISION,SCALE",
                    new object[] { "ARTIKEL", "ARTIKEL_ID", "int", null, (byte)10, 0 },
                    new object[] { "ARTIKEL", "Guid", "uniqueidentifier", null, null, null },
                    new object[] { "ARTIKEL", "Nummer", "nvarchar", 20, null, null },
                    new object[] { "ARTIKEL", "Warengruppe", "nvarchar", 10, null, null },
                    new object[] { "ARTIKEL", "Anlage", "datetime", null, null, null })
                .Answer("N'master'", "level", new object[] { (byte)150 })
                .Answer("[compatibility_level]", "level", new object[] { (byte)140 })
                .Answer("[ReorganisationHistory]", "version", new object[] { "42000" })
                .Answer("@collation sysname = N'Latin1_General_CI_AS'", "column_name,collation_name", new object[] { "Warengruppe", "Latin1_General_CS_AS" })
                .Answer("dm_db_index_physical_stats", "Indexname,Fragmentierung", new object[] { "IX_Nummer", 45.5 })
                .Answer("AS TIME)", "ARTIKEL_ID,Guid", new object[] { 7, guid });
            // DoesTableExist on the fake is true only for names in this list.
            // ReorganisationHistory must be listed here for the version row 42000 to be read at
            // all.
            reader.ExistingTables.Add("ReorganisationHistory");
            var resourcen = new ResourcenManager();
            var databaseManager = new DatabaseManager(resourcen, new StandardXmlLocator(xml), reader);
            // The DatabaseName set here is the one that appears in the expected error text "der
            // SL_TEST-Datenbank".
            var checkManager = new CheckManager(resourcen, xml, reader) { Result = new CheckResult { DatabaseName = "SL_TEST" } };
            checkManager.SetSqlConnectionStringBuilder(databaseManager.GetConnectionStringBuilder());
            var database = new Database("SL_TEST");

            // The order of calls matters. ReadDatabaseTables fills database.Tables from the TABLES
            // answer (one table, ARTIKEL). ReadDatabaseTablesStructure then adds its columns from
            // the five ORDINAL_POSITION rows. The checks that follow work on that table and its
            // columns.
            Assert.True(await databaseManager.ReadDatabaseTables(database));
            await checkManager.CheckCompatibilityLevel(database);
            // With 42398 as the minimum and 42000 read from ReorganisationHistory, the second
            // expected error is the version message quoting both numbers.
            await checkManager.CheckTablesMinVersion(42398, "22.3.8", database);
            await databaseManager.ReadDatabaseTablesStructure(database);
            var table = Assert.Single(database.Tables);
            Assert.Equal(5, table.Columns.Count);
            // The sample has ARTIKEL in upper case, and the lookup is also tested with other
            // casing in StandardXmlLookupsIgnoreCase.
            Assert.NotNull(xml.GetTableBlobkey(table.Name.ToUpper()));
            var columns = xml.GetTableColumns(table.Name);
            // The fake returns two triggers. Only tr_Fremd is expected as an error, because
            // SL_tu_ARTIKEL_Zeitstempel is the one script the sample defines (see the lookup test
            // below).
            await checkManager.CheckQuotedIdentifier(database, table.Name, xml.GetSqlScripts());
            await checkManager.CheckCollateErrors(database.Name, table.Name, columns);
            await checkManager.CheckFragmentedIndices(database.Name, table.Name);
            await checkManager.CheckTimeInDateFields(database.Name, table, xml.GetTableDatabaseSchema(table.Name).Tabelle, columns);

            var result = checkManager.Result;
            // The expected order follows the order of the checks. The master level 150 ends up
            // among the hints, not the errors, and the database level 140 is reported as too low.
            Assert.Collection(result.Errors,
                x => Assert.StartsWith("CompatibilityLevel der SL_TEST-Datenbank ist zu niedrig. Gefunden: 140", x),
                x => Assert.Equal("Die Programmversion (42000) ist kleiner als die Mindestversion (42398).", x),
                x => Assert.EndsWith("(\"OFF\"): tr_Fremd.", x));
            // IX_Nummer comes from the fragmentation row (45.5). The second warning names the
            // record whose ARTIKEL_ID is 7 and whose Guid is the one from the "AS TIME)" answer.
            Assert.Collection(result.Warnings,
                x => Assert.Contains("fragmentiert und sollten neu erstellt werden: [IX_Nummer, ", x),
                x => Assert.EndsWith($"verloren gehen: 7: Guid: [{guid}]", x));
            // The collation answer reports Warengruppe with Latin1_General_CS_AS, which differs
            // from the Latin1_General_CI_AS default in the script, so it becomes a hint.
            Assert.Collection(result.Hints,
                x => Assert.StartsWith("CompatibilityLevel der master-Datenbank: 150.", x),
                x => Assert.StartsWith("Folgende Spalten der Tabelle ARTIKEL haben eine vom Standard Latin1_General_CI_AS abweichende Sortierung: [Warengruppe, Latin1_General_CS_AS]", x));
        }

        /// <summary>
        /// The cases are: no Standard.xml path is invalid, an empty server is invalid, a Windows
        /// login is valid without a user, and an SQL login is valid only with a user name such as
        /// "sa".
        /// </summary>
        [Theory]
        [InlineData("", "SRV", true, "", false)]
        [InlineData("Daten/Update/Standard.xml", "", true, "", false)]
        [InlineData("Daten/Update/Standard.xml", "SRV", true, "", true)]
        [InlineData("Daten/Update/Standard.xml", "SRV", false, "", false)]
        [InlineData("Daten/Update/Standard.xml", "SRV", false, "sa", true)]
        public void ConfigNeedsStandardXmlServerAndUserOfSqlLogin(string xmlPath, string server, bool windowsLogin, string user, bool valid)
        {
            var manager = new DatabaseManager(new ResourcenManager(), new StandardXmlLocator(new StandardXmlManager()), new FakeSqlReader());
            // An empty xmlPath means SetStandardXmlPath is never called, which is the missing-path
            // case.
            if (xmlPath != "")
            {
                manager.SetStandardXmlPath(xmlPath);
            }
            manager.SetSqlServer(server);
            manager.SetUseWindowsLogin(windowsLogin);
            manager.SetDatabaseUserName(user);

            Assert.Equal(valid, manager.HasValidConfig());
            // Every case, valid or not, is expected to yield a positive ConnectTimeout.
            Assert.True(manager.GetConnectionStringBuilder().ConnectTimeout > 0);
        }

        [Fact]
        public void IniEntryOfAMissingFileIsTheDefault()
        {
            // A random GUID name in the temp folder gives a file that does not exist, so the
            // expected result is the default "SRV" passed as the last argument.
            Assert.Equal("SRV", new IniFileManager().ReadEntry(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".INI"), "SQLSERVER", "NAME", "SRV"));
        }

        [Fact]
        public async Task NotNullRecordsSkipRepairedAndMissingFields()
        {
            var guid = Guid.NewGuid();
            // Betrag is null in the returned row. The fake hands that null out as DBNull.Value.
            var reader = new FakeSqlReader().Answer("from [Buchtext]", "BUCHTEXT_ID,Guid,Betrag", new object[] { 7, guid, null });
            var table = new Table("Buchtext");
            table.Columns.AddRange(new[] { "BUCHTEXT_ID", "Guid", "Textzeile1", "Betrag", "Notiz" }.Select(x => new Column { Name = x }));
            var columns = new List<ModelColumnInformation>
            {
                new() { Name = "BUCHTEXT_ID", IsIdentity = true },
                new() { Name = "Guid", IsPrimary = true },
                new() { Name = "Textzeile1" }, // repaired by the reorganisation
                new() { Name = "Betrag" },
                new() { Name = "Notiz", IsNullAllowed = true },
                new() { Name = "Fehlt" } // not in the database
            };

            // Of the six model columns, the expected script checks only BUCHTEXT_ID, Guid and
            // Betrag. Textzeile1 is the repaired one, Notiz allows null, and Fehlt is absent from
            // table.Columns.
            var records = await NewCheckManager(reader).CheckInvalidNullValues(new Database("SL_TEST"), table, columns);

            Assert.Equal("select [BUCHTEXT_ID],[Guid],[Betrag] from [Buchtext] where [BUCHTEXT_ID] is null or [Guid] is null or [Betrag] is null", Assert.Single(reader.Scripts));
            var record = Assert.Single(records);
            // The record is expected with the table name in upper case, the identity column as
            // IdColumn with id 7, and the Guid as a string key.
            Assert.Equal(("SL_TEST", "BUCHTEXT", "BUCHTEXT_ID", 7, guid.ToString(), "Datensatz entspricht NICHT den 'NOT NULL' Regeln"),
                (record.Database, record.Table, record.IdColumn, record.Id, record.Key, record.ErrorText));
        }

        /// <summary>
        /// Each case pairs a model type (xmlType, length, digits) with a database column (dbType,
        /// precision, scale) and gives the end of the range check expected. For example,
        /// Decimal(6,2) leaves 4 integer digits, so values read from smallint are checked against
        /// ABS &gt; 9999, and Decimal(8,3) read from float leaves 5 integer digits, so the bound is
        /// 99999.99999. A decimal(4,0) column always fits in SmallInt, so that case expects no
        /// script at all.
        /// </summary>
        [Theory]
        [InlineData(SqlDbType.SmallInt, 0, 0, "int", 10, 0, "WHERE [Wert] < -32768 OR [Wert] > 32767;")]
        [InlineData(SqlDbType.SmallInt, 0, 0, "decimal", 10, 2, "OR TRY_CAST([Wert] AS SmallInt) <> [Wert];")]
        [InlineData(SqlDbType.SmallInt, 0, 0, "decimal", 4, 0, "")]
        [InlineData(SqlDbType.TinyInt, 0, 0, "money", 19, 4, "WHERE [Wert] < 0 OR [Wert] > 255 OR TRY_CAST([Wert] AS TinyInt) <> [Wert];")]
        [InlineData(SqlDbType.Int, 0, 0, "decimal", 12, 0, "OR TRY_CAST([Wert] AS Int) <> [Wert];")]
        [InlineData(SqlDbType.Decimal, 6, 2, "smallint", 5, 0, "WHERE ABS([Wert]) > 9999;")]
        [InlineData(SqlDbType.Decimal, 10, 2, "money", 19, 4, "WHERE ABS([Wert]) > 99999999.99999999 OR [Wert] <> ROUND([Wert], 2, 1);")]
        [InlineData(SqlDbType.Decimal, 8, 3, "float", 53, 0, "WHERE ABS([Wert]) > 99999.99999 OR ROUND([Wert], 3) <> [Wert];")]
        [InlineData(SqlDbType.Money, 0, 0, "float", 53, 0, "OR CAST(TRY_CAST([Wert] AS money) AS float) <> [Wert];")]
        [InlineData(SqlDbType.Money, 0, 0, "decimal", 19, 6, "[Wert] > 922337203685477.5807 OR TRY_CAST([Wert] AS money) <> [Wert];")]
        [InlineData(SqlDbType.NVarChar, 20, 0, "nvarchar", 50, 0, "WHERE LEN([Wert]) > 20;")]
        public async Task DataTypeConflictsPickTheirRangeCheck(SqlDbType xmlType, int xmlLength, int xmlDigits, string dbType, int dbLength, int dbScale, string expectedSql)
        {
            var guid = Guid.NewGuid();
            var reader = new FakeSqlReader().Answer("SELECT [Guid] FROM [Tabelle]", "Guid", new object[] { guid });
            var table = new Table("Tabelle");
            table.Columns.Add(new Column { Name = "Guid", DataType = "uniqueidentifier" });
            // One InlineData value, dbLength, serves as MaxLength for strings and as
            // NumericPrecision for numbers, so the same column fits every case.
            table.Columns.Add(new Column { Name = "Wert", DataType = dbType, MaxLength = dbLength, NumericPrecision = dbLength, NumericScale = dbScale });
            var columns = new List<ModelColumnInformation>
            {
                new() { Name = "Guid", DatabaseType = SqlDbType.UniqueIdentifier, IsPrimary = true },
                new() { Name = "Wert", DatabaseType = xmlType, MaximumLength = xmlLength, NumberOfDigits = xmlDigits }
            };

            var messages = await NewCheckManager(reader).CheckDataTypeConflicts(new Database("SL_TEST"), table, columns);

            // An empty expected script marks a pairing without conflict: no query may run and no
            // message may be produced.
            if (expectedSql == "")
            {
                Assert.Empty(reader.Scripts);
                Assert.Empty(messages);
                return;
            }
            Assert.EndsWith(expectedSql, Assert.Single(reader.Scripts));
            // The Guid the fake returns for the offending row is expected to lead the message, as
            // "ID: guid - ".
            Assert.StartsWith($"ID: {guid} - ", Assert.Single(messages));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task InvalidForeignKeysAreErrorsAndInactiveOnesWarnings(bool checkPotentialForeignKeys)
        {
            var xml = LoadSample();
            var guid = Guid.NewGuid();
            // One answer matches every LEFT OUTER JOIN script, so the WARENGRUPPE check and, when
            // enabled, the LIEFERANT check both get the same row with the key 7 and the guid.
            var reader = new FakeSqlReader().Answer("LEFT OUTER JOIN", "primaerfeld1,primaerfeld2,primaerfeld3", new object[] { 7, 7, guid });
            var database = new Database("SL_TEST");
            // Only ARTIKEL and WARENGRUPPE exist in the database, and the sample defines no
            // columns for LIEFERANT (see the lookup test).
            database.Tables.Add(new Table("ARTIKEL"));
            database.Tables.Add(new Table("WARENGRUPPE"));
            var manager = NewCheckManager(reader, xml);
            manager.CheckPotentialForeignKeys = checkPotentialForeignKeys;

            // A broken reference to WARENGRUPPE is expected as an error. The reference to
            // LIEFERANT is expected to be checked only when CheckPotentialForeignKeys is set, and
            // then to give a warning.
            await manager.CheckForInvalidForeignKeys(database, xml.GetTableDatabaseSchema("ARTIKEL").Tabelle, xml.GetTableColumns("ARTIKEL"));

            Assert.Contains("FROM ARTIKEL LEFT OUTER JOIN WARENGRUPPE ON", reader.Scripts[0]);
            Assert.Contains("WHERE [WARENGRUPPE].[WARENGRUPPE_ID] IS NULL", reader.Scripts[0]);
            Assert.Contains("AND [ARTIKEL].[Warengruppe] IS NOT NULL", reader.Scripts[0]);
            Assert.Contains($"ARTIKEL_ID: [7], Guid: [{guid}]", Assert.Single(manager.Result.Errors));
            if (checkPotentialForeignKeys)
            {
                Assert.Contains("WHERE [LIEFERANT].[LIEFERANT_ID] IS NULL", reader.Scripts[1]);
                Assert.Contains("in der Tabelle \"LIEFERANT\"", Assert.Single(manager.Result.Warnings));
            }
            else
            {
                Assert.Single(reader.Scripts);
                Assert.Empty(manager.Result.Warnings);
            }
        }

        [Theory]
        [InlineData("Passwort", true, 8)]
        [InlineData("Passwort", false, 6)]
        [InlineData("Kennwort", true, 0)]
        public async Task RechteverwaltungWarnsForEveryConflict(string passwordColumn, bool withMobileUsers, int warnings)
        {
            // "SELECT 0;" makes the access check return 0, and every "[PASSWORT]" script returns
            // one name. Together they produce the conflicts that become warnings.
            var reader = new FakeSqlReader().Answer("SELECT 0;", "result", new object[] { 0 }).Answer("[PASSWORT]", "name", new object[] { "Meier" });
            var tables = new List<Table> { new Table("Passwort") };
            tables[0].Columns.AddRange(new[] { "sqlserverbenutzer", "Kuerzel", "Typ", passwordColumn }.Select(x => new Column { Name = x }));
            // The SLM_Benutzer table with Benutzername adds the conflicts for mobile users: 8
            // warnings instead of 6. Naming the column "Kennwort" instead of "Passwort" is
            // expected to yield no warning and no script.
            if (withMobileUsers)
            {
                tables.Add(new Table("SLM_Benutzer"));
                tables[1].Columns.Add(new Column { Name = "Benutzername" });
            }
            var manager = NewCheckManager(reader);

            await manager.CheckOldRechteverwaltung("SL_a]b", tables);

            Assert.Equal(warnings, manager.Result.Warnings.Count);
            // Each warning is expected to come from exactly one script, so both counts equal the
            // InlineData value.
            Assert.Equal(warnings, reader.Scripts.Count);
            Assert.All(reader.Scripts, x => Assert.Contains("FROM [SL_a]]b].[dbo].", x));
            Assert.All(reader.Scripts, x => Assert.DoesNotContain("JOIN [PASSWORT]", x));
            if (warnings > 0)
            {
                Assert.Contains(manager.Result.Warnings, x => x.StartsWith("Es existiert kein Benutzer mit Zugriff auf die Rechteverwaltung."));
            }
        }

        [Fact]
        public void StandardXmlLookupsIgnoreCase()
        {
            var xml = LoadSample();

            Assert.NotNull(xml.GetTableBlobkey("ARTIKEL"));
            Assert.NotNull(xml.GetTableBlobkey("Artikel"));
            Assert.Null(xml.GetTableBlobkey("ARTIKEL_EXTRA"));
            Assert.Equal("WARENGRUPPE", xml.GetTableDatabaseSchema("warengruppe").Tabelle.Name);
            Assert.Equal(new[] { "WARENGRUPPE_ID", "Guid", "Nummer" }, xml.GetTableColumns("Warengruppe").Select(x => x.Name));
            Assert.Null(xml.GetTableColumns("LIEFERANT"));
            Assert.Equal("SL_tu_ARTIKEL_Zeitstempel", Assert.Single(xml.GetSqlScripts()).Name);
        }

        /// <summary>The sample Standard.xml, copied into the output as Daten\Update\Standard.xml.</summary>
        private static StandardXmlManager LoadSample()
        {
            // The manager is returned only after the locator has accepted the sample file. A
            // missing copy in the output folder therefore fails here, not in a later lookup.
            var manager = new StandardXmlManager();
            var locator = new StandardXmlLocator(manager);
            locator.SetXmlPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Daten", "Update", "Standard.xml"));
            Assert.True(locator.HasValidDefinition());
            return manager;
        }

        private static CheckManager NewCheckManager(ISqlReader reader, IStandardXmlManager xml = null)
        {
            // Tests that need no model get an empty StandardXmlManager. The empty connection
            // string builder is enough because the fake ignores connection strings.
            var manager = new CheckManager(new ResourcenManager(), xml ?? new StandardXmlManager(), reader) { Result = new CheckResult() };
            manager.SetSqlConnectionStringBuilder(new SqlConnectionStringBuilder());
            return manager;
        }
    }
}
