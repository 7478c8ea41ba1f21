/*
 * Checks a database's PASSWORT table, and SLM_BENUTZER when present, for login and rights
 * conflicts, adding German warning texts to a shared CheckResult. The caller passes the tables it
 * has already read, with their columns, so CheckRechteverwaltung can skip everything when a
 * required table or column is missing. It then doubles ']' in the database name and awaits each
 * check in turn. Each check puts that name into a three-part [db].[dbo].[table] reference and runs
 * the query through ISqlReader with the builder's connection string at that moment. Each returned
 * row becomes one warning. Nothing here catches exceptions, so a failing query ends the remaining
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DBChecker.Interfaces;
using DBChecker.Models;

namespace DBChecker.Manager
{
    /// <summary>
    /// Adds warnings to Results for login and rights conflicts in the PASSWORT table; each check
    /// runs its own query against the database named in the SQL, not the builder's catalog.
    /// </summary>
    internal class RechteverwaltungChecker
    {
        /// <summary>
        /// Also used as a prefix in the SQL, for the [PASSWORT_ID] key column and the
        /// [PASSWORTZUORDNUNG] table with its [PASSWORTZUORDNUNG_ID] column, so changing it renames
        /// all of these.
        /// </summary>
        internal const string TableName = "PASSWORT";

        /// <summary>
        /// Warnings are appended to the given results, never cleared. The builder is kept by
        /// reference, so its server and credentials when a check runs are the ones used.
        /// </summary>
        public RechteverwaltungChecker(CheckResult results, ISqlReader sqlReader, SqlConnectionStringBuilder sqlConnectionStringBuilder)
        {
            this.Results = results;
            this.SqlReader = sqlReader;
            this.SqlConnectionStringBuilder = sqlConnectionStringBuilder;
        }

        private CheckResult Results { get; }
        private ISqlReader SqlReader { get; }
        private SqlConnectionStringBuilder SqlConnectionStringBuilder { get; }

        /// <summary>
        /// Does nothing unless PASSWORT exists with all required columns; the SLM_BENUTZER checks
        /// run only if that table also exists with its column. Table and column names match
        /// case-insensitively.
        /// </summary>
        internal async Task CheckRechteverwaltung(string databaseName, IReadOnlyList<Table> allTables, CancellationToken cancellationToken)
        {
            // FirstOrDefault takes the first case-insensitive match, so if two tables differ only
            // in case, only the first one's columns are checked.
            Table passwortTable = allTables
                .FirstOrDefault(table => string.Equals(table.Name, TableName, StringComparison.OrdinalIgnoreCase));
            if (passwortTable == null)
            {
                return;
            }
            // A missing column ends the check without adding any warning, so an incomplete table
            // cannot be told apart from a table with no conflicts.
            if (!HasAllNeccessaryPasswortColumns(passwortTable))
            {
                return;
            }

            // Doubling ']' keeps a name such as "a]b" inside the [..] identifier as [a]]b] when it
            // is put into the SQL text.
            databaseName = databaseName?.Replace("]", "]]");

            // Each check is awaited before the next starts, so warnings appear in this order, and
            // a cancelled token stops the sequence at the current query.
            await CheckDuplicatedSqlServerLogin(databaseName, cancellationToken);
            await CheckDuplicatedStandardanmeldung(databaseName, cancellationToken);
            await CheckStandardAnmeldungAlsoUsedAsSqlServerLogin(databaseName, cancellationToken);
            await CheckStandardanmeldungWithEmptyPasswords(databaseName, cancellationToken);
            await CheckStandardanmeldungWithInvalidCharacters(databaseName, cancellationToken);
            await CheckExistsAdminAccount(databaseName, cancellationToken);

            // Looked up only after all PASSWORT checks have finished, so a missing SLM_BENUTZER
            // table still leaves their warnings in Results.
            Table mobilUsertable = allTables
                .FirstOrDefault(table => string.Equals(table.Name, "SLM_BENUTZER", StringComparison.OrdinalIgnoreCase));
            if (mobilUsertable == null)
            {
                return;
            }
            if (!HasAllNeccessaryMobileUserColumns(mobilUsertable))
            {
                return;
            }

            await CheckMobileUserAlsoUsedAsSqlServerLogin(databaseName, cancellationToken);
            await CheckMobilUserAlsoUsedAsStandardanmeldung(databaseName, cancellationToken);
        }

        /// <summary>
        /// All over the names and Any over the columns gives true only when every name is found;
        /// e.g. columns sqlserverbenutzer, KUERZEL and Typ without Passwort give false.
        /// </summary>
        private static bool HasAllNeccessaryPasswortColumns(Table passwortTable)
        {
            string[] neccessaryColumns =
            {
                "SQLServerBenutzer", "Kuerzel", "Typ", "Passwort"
            };
            return neccessaryColumns.All(neccessaryColumnsColumnName =>
                passwortTable.Columns.Any(column => string.Equals(column.Name, neccessaryColumnsColumnName,
                    StringComparison.OrdinalIgnoreCase)));
        }
        
        /// <summary>
        /// Same pattern as HasAllNeccessaryPasswortColumns, with one required column.
        /// </summary>
        private static bool HasAllNeccessaryMobileUserColumns(Table mobileUserTable)
        {
            string[] neccessaryColumns =
            {
                "Benutzername"
            };
            return neccessaryColumns.All(neccessaryColumnsColumnName =>
                mobileUserTable.Columns.Any(column => string.Equals(column.Name, neccessaryColumnsColumnName,
                    StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// Typ 0 rows are grouped case-insensitively; e.g. 'Meier' and 'MEIER' as SQLServerBenutzer
        /// give one warning with count 2. Empty or NULL logins are excluded.
        /// </summary>
        private async Task CheckDuplicatedSqlServerLogin(string databaseName, CancellationToken cancellationToken)
        {
            // The same COLLATE in SELECT and GROUP BY makes the case-insensitive value the group
            // key. The spelling shown is one of the group's variants. The collation is
            // accent-sensitive, so 'Müller' and 'Muller' form separate groups.
            String checkSql = $@"
SELECT [SQLServerBenutzer] COLLATE Latin1_General_CI_AS AS [SQLServerBenutzer]
     , COUNT(*) AS DuplicateCount
  FROM [{databaseName}].[dbo].[{TableName}]
 WHERE ISNULL([SQLServerBenutzer], '') <> ''
   AND [Typ] = 0
 GROUP BY [SQLServerBenutzer] COLLATE Latin1_General_CI_AS
HAVING COUNT(*) > 1;
";

            await SqlReader.ReadLineByLine(checkSql, SqlConnectionStringBuilder.ConnectionString, reader =>
            {
                string duplicatedLogin = reader.GetString(0);
                // Called once per group, so a login spelled three ways gives one warning, not
                // three.
                Results.Warnings.Add($"Die SQL Server Anmeldung '{duplicatedLogin}' ist mehrfach in unterschiedlicher Schreibweise vorhanden und erhält bei der Migration einen neuen Benutzernamen.");
            }, cancellationToken);
        }

        /// <summary>
        /// Standard logins are Typ 0 rows with no SQLServerBenutzer; duplicate Kuerzel values
        /// differing only in case are reported.
        /// </summary>
        private async Task CheckDuplicatedStandardanmeldung(string databaseName, CancellationToken cancellationToken)
        {
            // Rows that have a SQLServerBenutzer are excluded here, so a Kuerzel is compared only
            // with other standard logins.
            String checkSql = $@"
SELECT [Kuerzel] COLLATE Latin1_General_CI_AS AS [Kuerzel]
     , COUNT(*) AS DuplicateCount
  FROM [{databaseName}].[dbo].[{TableName}]
 WHERE ISNULL([SQLServerBenutzer], '') = ''
   AND [Typ] = 0
 GROUP BY [Kuerzel] COLLATE Latin1_General_CI_AS
HAVING COUNT(*) > 1;
";

            await SqlReader.ReadLineByLine(checkSql, SqlConnectionStringBuilder.ConnectionString, reader =>
            {
                string duplicatedLogin = reader.GetString(0);
                Results.Warnings.Add($"Die Standardanmeldung '{duplicatedLogin}' ist mehrfach in unterschiedlicher Schreibweise vorhanden und erhält bei der Migration einen neuen Benutzernamen.");
            }, cancellationToken);
        }

        /// <summary>
        /// The ID inequality keeps a row from matching itself.
        /// </summary>
        private async Task CheckStandardAnmeldungAlsoUsedAsSqlServerLogin(string databaseName, CancellationToken cancellationToken)
        {
            // pw2 has no Typ or other filter, so any row whose SQLServerBenutzer equals a standard
            // login's Kuerzel counts. E.g. Kuerzel 'abc' and another row with SQLServerBenutzer
            // 'ABC' give one warning naming 'abc'. DISTINCT keeps it to one warning per Kuerzel,
            // even when several rows match.
            String checkSql = $@"
SELECT DISTINCT [pw1].[Kuerzel] COLLATE Latin1_General_CI_AS AS [Kuerzel]
  FROM [{databaseName}].[dbo].[{TableName}] AS [pw1]
 INNER JOIN [{databaseName}].[dbo].[{TableName}] AS [pw2]
    ON [pw1].[Kuerzel] COLLATE Latin1_General_CI_AS = [pw2].[SQLServerBenutzer] COLLATE Latin1_General_CI_AS
 WHERE [pw1].[{TableName}_ID] <> [pw2].[{TableName}_ID]
   AND ISNULL([pw1].[SQLServerBenutzer], '') = ''
   AND [pw1].[Typ] = 0;
";

            await SqlReader.ReadLineByLine(checkSql, SqlConnectionStringBuilder.ConnectionString, reader =>
            {
                string duplicatedLogin = reader.GetString(0);
                Results.Warnings.Add($"Die Standardanmeldung '{duplicatedLogin}' wird auch als SQL Server Anmeldung verwendet und erhält bei der Migration einen neuen Benutzernamen.");
            }, cancellationToken);
        }

        private async Task CheckStandardanmeldungWithEmptyPasswords(string databaseName, CancellationToken cancellationToken)
        {
            // NULL and empty passwords are both treated as missing.
            String checkSql = $@"
SELECT [Kuerzel]
  FROM [{databaseName}].[dbo].[{TableName}]
 WHERE ISNULL([SQLServerBenutzer], '') = ''
   AND ISNULL([Passwort], '') = ''
   AND [Typ] = 0;
";

            // With no DISTINCT, each matching row gives its own warning, so two rows with the same
            // Kuerzel give it twice.
            await SqlReader.ReadLineByLine(checkSql, SqlConnectionStringBuilder.ConnectionString, reader =>
            {
                string emptyLoginName = reader.GetString(0);
                Results.Warnings.Add($"Die Standardanmeldung '{emptyLoginName}' hat kein Passwort und wird inaktiv.");
            }, cancellationToken);
        }

        private async Task CheckStandardanmeldungWithInvalidCharacters(string databaseName, CancellationToken cancellationToken)
        {
            // In T-SQL LIKE the backslash is not an escape character, so '%\%' matches any Kuerzel
            // containing a backslash.
            String checkSql = $@"
SELECT [Kuerzel]
  FROM [{databaseName}].[dbo].[{TableName}]
 WHERE ISNULL([SQLServerBenutzer], '') = ''
   AND [Kuerzel] LIKE '%\%'
   AND [Typ] = 0;
";

            await SqlReader.ReadLineByLine(checkSql, SqlConnectionStringBuilder.ConnectionString, reader =>
            {
                string invalidLogin = reader.GetString(0);
                // The "\\" in the C# string puts one backslash into the message.
                Results.Warnings.Add($"Die Standardanmeldung '{invalidLogin}' enthält das unerlaubte Zeichen '\\' und erhält bei der Migration einen neuen Benutzernamen.");
            }, cancellationToken);
        }

        /// <summary>
        /// [Rechte] is queried with the xml exist() method, which gives 1 when the path matches and
        /// 0 otherwise. The doubled quotes in the verbatim string become single double quotes in
        /// the SQL. Each IF ends with RETURN, so the batch yields one single-value result. Only the
        /// first case filters on Typ 0; the second and third check the user row without a Typ
        /// condition.
        /// </summary>
        private async Task CheckExistsAdminAccount(string databaseName, CancellationToken cancellationToken)
        {
            // The script returns 1 as soon as one of three cases finds a user able to edit PW
            // rights, otherwise 0: an unassigned user not denied it, an assigned user explicitly
            // allowed it, or an assigned user not denied it whose role (Typ 1) does not deny it
            // either.
            String checkSql = $@"
-- Benutzer ohne Zuordnung, die das PW.Bearbeiten **nicht** verboten haben
IF EXISTS(
  SELECT *
    FROM [{databaseName}].[dbo].[{TableName}] [pw]
    LEFT OUTER JOIN [{databaseName}].[dbo].[{TableName}ZUORDNUNG] [pz]
      ON [pz].[Benutzer] = [pw].[{TableName}_ID]
   WHERE [pw].[Typ] = 0
     AND [pz].[{TableName}ZUORDNUNG_ID] IS NULL
     AND [pw].[Rechte].exist('/Rechte/RechteDaten/Recht[Schluessel=""PW""]/Eigenschaften/Eigenschaft[Name=""Bearbeiten"" and Wert=""false""]') = 0
) BEGIN
  SELECT 1;
  RETURN;
END;

-- Benutzer mit Zuordnung, die das PW.Bearbeiten explizit erlaubt haben
IF EXISTS(
  SELECT *
    FROM [{databaseName}].[dbo].[{TableName}] [pw]
   INNER JOIN [{databaseName}].[dbo].[{TableName}ZUORDNUNG] [pz]
      ON [pz].[Benutzer] = [pw].[{TableName}_ID]
   WHERE [pw].[Rechte].exist('/Rechte/RechteDaten/Recht[Schluessel=""PW""]/Eigenschaften/Eigenschaft[Name=""Bearbeiten"" and Wert=""true""]') = 1
) BEGIN
  SELECT 1;
  RETURN;
END;

-- Benutzer, die Rollen zugeordnet haben, die das PW.Bearbeiten nicht verboten haben und der Benutzer überschreibt es nicht
IF EXISTS(
  SELECT [benutzer].[Kuerzel] FROM (SELECT *
    FROM [{databaseName}].[dbo].[{TableName}] [benutzer]
   WHERE [benutzer].[Rechte].exist('/Rechte/RechteDaten/Recht[Schluessel=""PW""]/Eigenschaften/Eigenschaft[Name=""Bearbeiten"" and Wert=""false""]') = 0
  ) [benutzer]
   INNER JOIN [{databaseName}].[dbo].[{TableName}ZUORDNUNG] [pz]
      ON [pz].[Benutzer] = [benutzer].[{TableName}_ID]
   INNER JOIN (
     SELECT *
       FROM [{databaseName}].[dbo].[{TableName}] [rolle]
      WHERE [rolle].[Typ] = 1
        AND [rolle].[Rechte].exist('/Rechte/RechteDaten/Recht[Schluessel=""PW""]/Eigenschaften/Eigenschaft[Name=""Bearbeiten"" and Wert=""false""]') = 0
     ) [rollen]
      ON [pz].[Rolle] = [rollen].[{TableName}_ID]
) BEGIN
  SELECT 1;
  RETURN;
END;

SELECT 0;
";

            await SqlReader.ReadLineByLine(checkSql, SqlConnectionStringBuilder.ConnectionString, reader =>
            {
                // Exactly one row with 0 or 1 is expected; only 0 adds the warning.
                bool hasAdminAccount = reader.GetInt32(0) == 1;
                // A result of 1 adds nothing, so when an admin account exists this check leaves
                // Results unchanged.
                if (hasAdminAccount == false)
                {
                    Results.Warnings.Add($"Es existiert kein Benutzer mit Zugriff auf die Rechteverwaltung. Nach dem Update muss ein Admin-Account angelegt werden.");
                }
            }, cancellationToken);
        }
        
        /// <summary>
        /// Names compare case-insensitively.
        /// </summary>
        private async Task CheckMobileUserAlsoUsedAsSqlServerLogin(string databaseName, CancellationToken cancellationToken)
        {
            // Compares mobile user names only with the SQL Server logins of Typ 0 rows; DISTINCT
            // gives one warning per name, in a case-insensitive spelling.
            String checkSql = $@"
SELECT DISTINCT [mb].[Benutzername] COLLATE Latin1_General_CI_AS AS [Benutzername]
  FROM [{databaseName}].[dbo].[SLM_BENUTZER] [mb]
 INNER JOIN [{databaseName}].[dbo].[{TableName}] [pw]
    ON [mb].[Benutzername] COLLATE Latin1_General_CI_AS = [pw].[SQLServerBenutzer] COLLATE Latin1_General_CI_AS
 WHERE [pw].[Typ] = 0;
";

            await SqlReader.ReadLineByLine(checkSql, SqlConnectionStringBuilder.ConnectionString, reader =>
            {
                string duplicatedLogin = reader.GetString(0);
                Results.Warnings.Add($"Der Benutzer '{duplicatedLogin}' einer mobilen Anwendungen wird auch als SQL Server Anmeldung verwendet und erhält bei der Migration einen neuen Benutzernamen.");
            }, cancellationToken);
        }

        private async Task CheckMobilUserAlsoUsedAsStandardanmeldung(string databaseName, CancellationToken cancellationToken)
        {
            // Unlike the previous check, the join is on Kuerzel and only rows without a
            // SQLServerBenutzer count, so the same mobile user can be reported by both checks when
            // it matches a login in each role.
            String checkSql = $@"
SELECT DISTINCT [mb].[Benutzername] COLLATE Latin1_General_CI_AS AS [Benutzername]
  FROM [{databaseName}].[dbo].[SLM_BENUTZER] [mb]
 INNER JOIN [{databaseName}].[dbo].[{TableName}] [pw]
    ON [mb].[Benutzername] COLLATE Latin1_General_CI_AS = [pw].[Kuerzel] COLLATE Latin1_General_CI_AS
 WHERE ISNULL([pw].[SQLServerBenutzer], '') = ''
   AND [pw].[Typ] = 0;
";

            await SqlReader.ReadLineByLine(checkSql, SqlConnectionStringBuilder.ConnectionString, reader =>
            {
                string duplicatedLogin = reader.GetString(0);
                Results.Warnings.Add($"Der Benutzer '{duplicatedLogin}' einer mobilen Anwendungen wird auch als Standardanmeldung verwendet und erhält bei der Migration einen neuen Benutzernamen.");
            }, cancellationToken);
        }
    }
}
