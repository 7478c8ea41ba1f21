/*
 * Talks to SQL Server over a connection opened per call and closed on return. CheckConnection and
 * DoesTableExist stop after five seconds and turn any failure into false, giving callers a plain
 * yes or no. ReadLineByLine streams a query's rows into a callback one at a time, with no time
 * limit, and lets errors reach the caller.
 */
using DBChecker.Interfaces;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace DBChecker.Models
{
    public class SqlReader : ISqlReader
    {
        /// <summary>
        /// Limit for opening the connection and, in DoesTableExist, for the query as well; the
        /// token cancels once it elapses.
        /// </summary>
        private const int connectionTestTimeoutMs = 5000;

        public async Task<bool> CheckConnection (string connectionString)
        {
            try
            {
                var cancellationToken = new CancellationTokenSource(connectionTestTimeoutMs).Token;
                using (var connection = new SqlConnection(connectionString))
                {
                    await connection.OpenAsync(cancellationToken);

                    // True only when the open completes within the limit; a timeout, bad string or
                    // refused login is caught and gives false.
                    return connection.State == ConnectionState.Open;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> DoesTableExist(string connectionString, string databaseName, string tableName)
        {
            try
            {
                var cancellationToken = new CancellationTokenSource(connectionTestTimeoutMs).Token;
                var sql = "IF OBJECT_ID(@objectName) IS NOT NULL SELECT 1 ELSE SELECT 0";
                // Brackets both names and doubles any ']' so it stays part of the name, e.g. table
                // a]b becomes [a]]b]; the schema is fixed to dbo.
                var objectName = "[" + databaseName?.Replace("]", "]]") + "].[dbo].[" + tableName?.Replace("]", "]]") + "]";

                using (var connection = new SqlConnection(connectionString))
                {
                    await connection.OpenAsync(cancellationToken);

                    var command = new SqlCommand(sql, connection);
                    command.Parameters.AddWithValue("@objectName", objectName);
                    // The query yields 1 or 0 as an int; any other result gives false.
                    if (await command.ExecuteScalarAsync(cancellationToken) is int result)
                    {
                        return result == 1;
                    }

                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task ReadLineByLine(string sqlStatement, string connectionString, Action<ISlSqlDataReader> newLineAction, CancellationToken cancellationToken = default)
        {
            using (var connection = new SqlConnection(connectionString))
            {
                using (var command = new SqlCommand(sqlStatement, connection))
                {
                    // Zero removes the command time limit, so a long read ends only when it
                    // finishes or the token cancels.
                    command.CommandTimeout = 0;

                    await connection.OpenAsync(cancellationToken);

                    using (var reader = await command.ExecuteReaderAsync(cancellationToken))
                    {
                        // The same wrapper is passed for every row and moves on once the callback
                        // returns, so values must be read inside the callback.
                        var slReader = new SlSqlDataReader(reader);
                        while (await slReader.ReadAsync(cancellationToken))
                        {
                            newLineAction(slReader);
                        }
                    }
                }
            }
        }
    }
}
