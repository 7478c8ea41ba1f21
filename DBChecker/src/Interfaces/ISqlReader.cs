/*
 * Runs statements against a connection string. ReadLineByLine hands each reading step to a
 * callback that receives an ISlSqlDataReader, instead of returning a result set.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DBChecker.Interfaces
{
    public interface ISqlReader
    {
        Task<bool> CheckConnection(string connectionString);
        Task<bool> DoesTableExist(string connectionString, string databaseName, string tableName);
        Task ReadLineByLine(string sqlStatement, string connectionString, Action<ISlSqlDataReader> newLineAction, CancellationToken cancellationToken = default(CancellationToken));
    }
}
