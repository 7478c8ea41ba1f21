using DBChecker.Interfaces;
using System.Collections.Generic;
using System.Globalization;

namespace DBChecker.Manager
{
    /// <summary>
    /// T-SQL for SQL Server. Names of databases, tables and columns go in as bracketed identifiers
    /// with ']' doubled. A value the script compares against is declared at its top (quotes doubled)
    /// and used through its variable. Numeric limits and the SQL fragments the callers build go in
    /// as written. The product tables read here are taken to be PROGRAMMKOPPLUNG(Programm,
    /// Versionsnummer int, Programmversion), ReorganisationHistory(Versionsnummer int), DFM(Blobkey),
    /// MERKMALD(MERKMALD_ID, IdMerkmal, Kuerzel, Bezeichnung), ADRESS(Adresstyp, Nummer) and
    /// MASKEDIT(Art, Kuerzel, Programmklasse, Sektion).
    /// </summary>
    public class ResourcenManager : IResourcenManager
    {
        private const string Programmkopplung = "[dbo].[PROGRAMMKOPPLUNG]";

        public string GetReadDatabasesScript()
        {
            return "SELECT [name] FROM [sys].[databases] WHERE [database_id] > 4 ORDER BY [name];";
        }

        public string GetReadCompatibilityLevelScript(string databaseName)
        {
            return $@"DECLARE @databaseName sysname = {Text(databaseName)};
SELECT [compatibility_level] FROM [sys].[databases] WHERE [name] = @databaseName;";
        }

        public string GetCheckMinVersionScript(string databaseName, int minVersion)
        {
            return $@"DECLARE @minVersion int = {Number(minVersion)};
SELECT [Programm] FROM {Name(databaseName)}.{Programmkopplung} WHERE [Versionsnummer] < @minVersion ORDER BY [Programm];";
        }

        public string GetReorganisationHistoryVersionScript(string databaseName)
        {
            // The highest version, as text of digits.
            return $@"SELECT TOP 1 CAST([Versionsnummer] AS nvarchar(20)) FROM {Name(databaseName)}.[dbo].[ReorganisationHistory]
 WHERE [Versionsnummer] IS NOT NULL ORDER BY [Versionsnummer] DESC;";
        }

        public string GetProgramVersionScript(string databaseName, string program)
        {
            return $@"DECLARE @programm nvarchar(255) = {Text(program)};
SELECT ISNULL([Programmversion], N'') FROM {Name(databaseName)}.{Programmkopplung} WHERE [Programm] = @programm;";
        }

        public string GetForeignTriggerScript()
        {
            // The product's own triggers are named SL_...
            return @"SELECT [tr].[name], OBJECT_NAME([tr].[parent_id]) FROM [sys].[triggers] AS [tr]
 WHERE [tr].[parent_class] = 1 AND [tr].[name] NOT LIKE N'SL[_]%';";
        }

        public string GetTablesScript()
        {
            return "SELECT [TABLE_NAME] FROM [INFORMATION_SCHEMA].[TABLES] WHERE [TABLE_SCHEMA] = N'dbo' AND [TABLE_TYPE] = N'BASE TABLE' ORDER BY [TABLE_NAME];";
        }

        public string GetTableSchemaScript()
        {
            // DatabaseManager puts the table name in place of $TABLENAME$.
            return @"DECLARE @tableName sysname = N'$TABLENAME$';
SELECT [TABLE_NAME], [COLUMN_NAME], [DATA_TYPE], [CHARACTER_MAXIMUM_LENGTH], [NUMERIC_PRECISION], [NUMERIC_SCALE]
  FROM [INFORMATION_SCHEMA].[COLUMNS]
 WHERE [TABLE_SCHEMA] = N'dbo' AND [TABLE_NAME] = @tableName
 ORDER BY [ORDINAL_POSITION];";
        }

        public string GetQuotedIdentifierScript(string tableName)
        {
            return $@"DECLARE @tableName sysname = {Text(tableName)};
SELECT [tr].[name] FROM [sys].[triggers] AS [tr]
 INNER JOIN [sys].[sql_modules] AS [m] ON [m].[object_id] = [tr].[object_id]
 WHERE OBJECT_NAME([tr].[parent_id]) = @tableName AND [m].[uses_quoted_identifier] = 0;";
        }

        public string GetFieldsWithSameValueScript(string tableName, string whereStatement, IEnumerable<string> fields)
        {
            // One readable value per group of rows that share the index fields.
            var where = string.IsNullOrEmpty(whereStatement) ? string.Empty : " WHERE " + whereStatement;
            return $"SELECT CONCAT({string.Join(", N', ', ", fields)}, N'') FROM {Name(tableName)}{where} GROUP BY {string.Join(", ", fields)} HAVING COUNT(*) > 1;";
        }

        public string GetCollateErrorsScript(string tableName, string collation, List<string> fields)
        {
            // fields come quoted as N'name'.
            return $@"DECLARE @tableName sysname = {Text(tableName)};
DECLARE @collation sysname = {Text(collation)};
SELECT [COLUMN_NAME] AS [column_name], [COLLATION_NAME] AS [collation_name]
  FROM [INFORMATION_SCHEMA].[COLUMNS]
 WHERE [TABLE_SCHEMA] = N'dbo' AND [TABLE_NAME] = @tableName
   AND [COLUMN_NAME] IN ({string.Join(", ", fields)})
   AND [COLLATION_NAME] <> @collation;";
        }

        public string GetFragmentedIndicesScript(string databaseName, string tableName)
        {
            // One row per index, its most fragmented partition, from 30 percent on.
            return $@"DECLARE @databaseName sysname = {Text(databaseName)};
DECLARE @tableName sysname = {Text(tableName)};
SELECT [i].[name] AS [Indexname], MAX([s].[avg_fragmentation_in_percent]) AS [Fragmentierung]
  FROM [sys].[dm_db_index_physical_stats](DB_ID(@databaseName), OBJECT_ID(N'[dbo].' + QUOTENAME(@tableName)), NULL, NULL, 'LIMITED') AS [s]
 INNER JOIN [sys].[indexes] AS [i] ON [i].[object_id] = [s].[object_id] AND [i].[index_id] = [s].[index_id]
 WHERE [s].[index_id] > 0
 GROUP BY [i].[name]
HAVING MAX([s].[avg_fragmentation_in_percent]) > 30;";
        }

        public string GetDFMScript()
        {
            // Blobkeys written in more than one way of upper and lower case.
            return @"SELECT UPPER([Blobkey]) AS [Blobkey] FROM [dbo].[DFM]
 GROUP BY UPPER([Blobkey]) HAVING COUNT(DISTINCT [Blobkey] COLLATE Latin1_General_CS_AS) > 1;";
        }

        public string GetMerkmalDScript()
        {
            // Rows whose Kuerzel another row of the same Merkmal has too.
            return @"SELECT [d].[MERKMALD_ID] AS [ID], [d].[IdMerkmal], [d].[Kuerzel], [d].[Bezeichnung] FROM [dbo].[MERKMALD] AS [d]
 WHERE EXISTS (SELECT 1 FROM [dbo].[MERKMALD] AS [x]
                WHERE [x].[IdMerkmal] = [d].[IdMerkmal] AND [x].[Kuerzel] = [d].[Kuerzel] AND [x].[MERKMALD_ID] <> [d].[MERKMALD_ID])
 ORDER BY [d].[IdMerkmal], [d].[Kuerzel];";
        }

        public string GetAdressKeysScript()
        {
            // Address keys (type and number) given to more than one address.
            return @"SELECT CONCAT([Adresstyp], N': ', [Nummer]) AS [Adresstyp] FROM [dbo].[ADRESS]
 GROUP BY [Adresstyp], [Nummer] HAVING COUNT(*) > 1 ORDER BY [Adresstyp], [Nummer];";
        }

        public string GetMaskeditUserScript()
        {
            return MaskeditDuplicates("Benutzerableitung", "[Kuerzel], [Programmklasse]");
        }

        public string GetMaskeditRibbonScript()
        {
            return MaskeditDuplicates("Hauptmenue", "[Kuerzel], [Programmklasse]");
        }

        public string GetMaskeditGlobalEventsScript()
        {
            return MaskeditDuplicates("Toolboxereignis", "[Kuerzel], [Programmklasse], [Sektion]");
        }

        public string GetComputedColumnsScript()
        {
            // The table name is the short name the hint shows.
            return @"SELECT [t].[name] AS [BlobKey] FROM [sys].[tables] AS [t]
 WHERE EXISTS (SELECT 1 FROM [sys].[computed_columns] AS [c] WHERE [c].[object_id] = [t].[object_id])
 ORDER BY [t].[name];";
        }

        public string GetFieldsLongerThenScript(string indexColumn, string tableName, string columnName, string maxLength)
        {
            return $"SELECT {Name(indexColumn)} FROM {Name(tableName)} WHERE LEN({Name(columnName)}) > {maxLength};";
        }

        public string GetFieldsGreaterThanWithFixedPointScript(string indexColumn, string tableName, string columnName, string greaterThen, int maximumLength, int numberOfDigits)
        {
            // Too large, or more decimals than numberOfDigits (cut off, so that no rounding
            // overflows).
            var column = Name(columnName);
            return $"SELECT {Name(indexColumn)} FROM {Name(tableName)} WHERE ABS({column}) > {greaterThen} OR {column} <> ROUND({column}, {Number(numberOfDigits)}, 1);";
        }

        public string GetFieldsOutsideRangeScript(string indexColumn, string tableName, string columnName, string minValue, string maxValue, string castedToEqualsValue = null, bool targetIsFloat = false)
        {
            // With a type to cast to, values that change by the cast (decimals) are selected too;
            // a float column compares the cast value as float.
            var column = Name(columnName);
            var where = $"{column} < {minValue} OR {column} > {maxValue}";
            if (!string.IsNullOrEmpty(castedToEqualsValue))
            {
                var casted = $"TRY_CAST({column} AS {castedToEqualsValue})";
                where += $" OR {(targetIsFloat ? $"CAST({casted} AS float)" : casted)} <> {column}";
            }
            return $"SELECT {Name(indexColumn)} FROM {Name(tableName)} WHERE {where};";
        }

        public string GetFieldsAbsoluteValueIsGreaterThanScript(string indexColumn, string tableName, string columnName, string maxValue)
        {
            return $"SELECT {Name(indexColumn)} FROM {Name(tableName)} WHERE ABS({Name(columnName)}) > {maxValue};";
        }

        public string GetFieldsAbsoluteValueIsGreaterThan_FloatScript(string indexColumn, string tableName, string columnName, string maxValue, int maximumLength, int numberOfDigits)
        {
            var column = Name(columnName);
            return $"SELECT {Name(indexColumn)} FROM {Name(tableName)} WHERE ABS({column}) > {maxValue} OR ROUND({column}, {Number(numberOfDigits)}) <> {column};";
        }

        private static string MaskeditDuplicates(string art, string columns)
        {
            return $"SELECT {columns} FROM [dbo].[MASKEDIT] WHERE [Art] = N'{art}' GROUP BY {columns} HAVING COUNT(*) > 1;";
        }

        private static string Name(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        private static string Text(string value)
        {
            return "N'" + value.Replace("'", "''") + "'";
        }

        private static string Number(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
