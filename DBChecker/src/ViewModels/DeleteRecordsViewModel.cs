/*
 * Deletes each record in Records with its own DELETE, opening a new connection per record against
 * that record's database. The table and id column are bracket-quoted and the id is sent as a
 * parameter. Records run in order, and a failing delete stops the rest after earlier ones have
 * completed.
 */
using DBChecker.Interfaces;
using DBChecker.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace DBChecker.ViewModels
{
    public class DeleteRecordsViewModel : BaseViewModel
    {
        public DeleteRecordsViewModel(IDatabaseManager databaseManager)
        {
            DatabaseManager = databaseManager;
        }

        public List<ErrorRecord> Records { get; set; }

        private IDatabaseManager DatabaseManager { get; }

        public async Task DeleteRecordsAsync()
        {
            var connectionStringBuilder = DatabaseManager.GetConnectionStringBuilder();

            foreach (var record in Records)
            {
                // The builder is shared across iterations, so each record sets its catalog before
                // the connection string is read.
                connectionStringBuilder.InitialCatalog = record.Database;

                var command = $"DELETE FROM {QuoteIdentifier(record.Table)} WHERE {QuoteIdentifier(record.IdColumn)}=@id";

                using (var conn = new SqlConnection(connectionStringBuilder.ConnectionString))
                using (var cmd = new SqlCommand(command, conn))
                {
                    cmd.Parameters.AddWithValue("@id", record.Id);
                    await conn.OpenAsync();
                    await cmd.ExecuteNonQueryAsync();
                }
            }
        }

        private static string QuoteIdentifier(string name)
        {
            // Doubling "]" keeps the name inside one bracketed identifier: "a]b" becomes "[a]]b]",
            // and null becomes "[]".
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }
    }
}
