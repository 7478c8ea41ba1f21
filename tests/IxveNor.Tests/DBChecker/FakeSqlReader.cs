/*
 * Stands in for ISqlReader. Answer registers a key text, the column names and the rows.
 * ReadLineByLine records every script and pushes the rows of the first matching answer, each
 * wrapped in a Row, to the caller's callback. CheckConnection is always true, and DoesTableExist
 * is true only for names the test put in ExistingTables.
 */
using DBChecker.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace IxveNor.Tests
{
    /// <summary>
    /// Stands in for SQL Server: a script gets the rows of the first answer whose text it contains
    /// (none if no answer fits). Every script run is recorded.
    /// </summary>
    internal class FakeSqlReader : ISqlReader
    {
        private readonly List<(string Text, string[] Names, object[][] Rows)> _answers = new();

        public List<string> Scripts { get; } = new();

        public List<string> ExistingTables { get; } = new();

        /// <param name="names">Column names, separated by ','.</param>
        public FakeSqlReader Answer(string text, string names, params object[][] rows)
        {
            // The names are split on ',' without trimming, so a space after a comma would become
            // part of the column name, and GetOrdinal would not find it.
            _answers.Add((text, names.Split(','), rows));
            return this;
        }

        public Task<bool> CheckConnection(string connectionString) => Task.FromResult(true);

        public Task<bool> DoesTableExist(string connectionString, string databaseName, string tableName) => Task.FromResult(ExistingTables.Contains(tableName));

        public Task ReadLineByLine(string sqlStatement, string connectionString, Action<ISlSqlDataReader> newLineAction, CancellationToken cancellationToken = default)
        {
            Scripts.Add(sqlStatement);
            // FirstOrDefault on the value tuple yields a default tuple with null Rows when nothing
            // matches, and the ?? below turns that into no rows.
            var answer = _answers.FirstOrDefault(x => sqlStatement.Contains(x.Text));
            foreach (var row in answer.Rows ?? new object[0][])
            {
                newLineAction(new Row(answer.Names, row));
            }
            return Task.CompletedTask;
        }

        /// <summary>One row; the getters cast as strictly as SqlDataReader does.</summary>
        private class Row : ISlSqlDataReader
        {
            private readonly string[] _names;
            private readonly object[] _values;

            public Row(string[] names, object[] values)
            {
                _names = names;
                _values = values;
            }

            /// <summary>
            /// The rows are pushed through the callback one at a time, so each Row reports HasRows
            /// true, and calling ReadAsync on it throws NotSupportedException.
            /// </summary>
            public bool HasRows => true;
            public int FieldCount => _values.Length;
            public Task<bool> ReadAsync(CancellationToken cancellationToken = default) => throw new NotSupportedException();
            /// <summary>
            /// A null value becomes DBNull.Value, as a SqlDataReader gives for SQL NULL.
            /// </summary>
            public object GetValue(int ordinal) => _values[ordinal] ?? DBNull.Value;
            /// <summary>
            /// These getters unbox directly, so the boxed type must match exactly: a boxed byte
            /// read by GetInt32 throws InvalidCastException.
            /// </summary>
            public byte GetByte(int ordinal) => (byte)_values[ordinal];
            public int GetInt32(int ordinal) => (int)_values[ordinal];
            public double GetDouble(int ordinal) => (double)_values[ordinal];
            public string GetString(int ordinal) => (string)_values[ordinal];
            public bool IsDBNull(int ordinal) => _values[ordinal] == null;
            public T GetFieldValue<T>(int ordinal) => (T)_values[ordinal];

            public int GetOrdinal(string name)
            {
                var ordinal = Array.IndexOf(_names, name);
                // The exact name is tried first, then a case-insensitive match, and -1 is returned
                // if neither is found.
                return ordinal >= 0 ? ordinal : Array.FindIndex(_names, x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}
