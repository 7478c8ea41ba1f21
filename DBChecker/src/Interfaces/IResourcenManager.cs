/*
 * Supplies script text as strings. Each getter builds one script, and its parameters are the
 * values placed into it, such as database, table, column names, limits or collation. Several
 * getters take no arguments, which suggests fixed scripts. The value-check getters share a
 * pattern: an index column, a table and a column, followed by the limits to test against.
 */
using System.Collections.Generic;

namespace DBChecker.Interfaces
{
    public interface IResourcenManager
    {
        string GetReadDatabasesScript();
        string GetReadCompatibilityLevelScript(string databaseName);
        string GetCheckMinVersionScript(string databaseName, int minVersion);
        string GetReorganisationHistoryVersionScript(string databaseName);
        string GetProgramVersionScript(string databaseName, string program);
        string GetForeignTriggerScript();
        string GetTablesScript();
        string GetTableSchemaScript();
        string GetQuotedIdentifierScript(string tableName);
        /// <summary>
        /// The fields are taken as any IEnumerable, while GetCollateErrorsScript requires a List.
        /// </summary>
        string GetFieldsWithSameValueScript(string tableName, string whereStatement, IEnumerable<string> fields);
        string GetCollateErrorsScript(string tableName, string collation, List<string> fields);
        string GetFragmentedIndicesScript(string databaseName, string tableName);
        string GetDFMScript();
        string GetMerkmalDScript();
        string GetAdressKeysScript();
        string GetMaskeditUserScript();
        string GetMaskeditRibbonScript();
        string GetMaskeditGlobalEventsScript();
        string GetComputedColumnsScript();
        /// <summary>
        /// The length limit is passed as a string, not as a number.
        /// </summary>
        string GetFieldsLongerThenScript(string indexColumn, string tableName, string columnName, string maxLength);
        string GetFieldsGreaterThanWithFixedPointScript(string indexColumn, string tableName, string columnName, string greaterThen, int maximumLength, int numberOfDigits);
        /// <summary>
        /// Both trailing parameters are optional: castedToEqualsValue defaults to null and
        /// targetIsFloat defaults to false.
        /// </summary>
        string GetFieldsOutsideRangeScript(string indexColumn, string tableName, string columnName, string minValue, string maxValue, string castedToEqualsValue = null, bool targetIsFloat = false);
        string GetFieldsAbsoluteValueIsGreaterThanScript(string indexColumn, string tableName, string columnName, string maxValue);
        /// <summary>
        /// Adds a maximum length and a digit count to the plain absolute-value variant above.
        /// </summary>
        string GetFieldsAbsoluteValueIsGreaterThan_FloatScript(string indexColumn, string tableName, string columnName, string maxValue, int maximumLength, int numberOfDigits);
    }
}
