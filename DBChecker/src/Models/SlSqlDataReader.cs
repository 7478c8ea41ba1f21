/*
 * Every member forwards unchanged to the SqlDataReader given at construction, and the wrapper
 * keeps no state beyond that reference. Calls therefore follow the reader's own order: ReadAsync
 * must return true before any getter reads the current row.
 */
using DBChecker.Interfaces;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace DBChecker.Models
{
    /// <summary>
    /// Thin wrapper over SqlDataReader behind ISlSqlDataReader, so row callbacks do not depend on
    /// SqlClient directly. It does not own or dispose the reader; the caller's using block does.
    /// </summary>
    public class SlSqlDataReader : ISlSqlDataReader
    {
        /// <summary>
        /// A null reader is stored without a check and fails only on first member access.
        /// </summary>
        public SlSqlDataReader(SqlDataReader reader)
        {
            Reader = reader;
        }

        private SqlDataReader Reader { get; }

        public bool HasRows => Reader.HasRows;

        public async Task<bool> ReadAsync(CancellationToken cancellationToken = default)
        {
            return await Reader.ReadAsync(cancellationToken);
        }

        /// <summary>
        /// SQL NULL comes back as DBNull.Value here, whereas typed getters such as GetInt32 throw
        /// on NULL, so call IsDBNull first.
        /// </summary>
        public object GetValue(int ordinal)
        {
            return Reader.GetValue(ordinal);
        }

        public byte GetByte(int ordinal)
        {
            return Reader.GetByte(ordinal);
        }

        public int GetInt32(int ordinal)
        {
            return Reader.GetInt32(ordinal);
        }

        public double GetDouble(int ordinal)
        {
            return Reader.GetDouble(ordinal);
        }

        public string GetString(int ordinal)
        {
            return Reader.GetString(ordinal);
        }

        public bool IsDBNull(int ordinal)
        {
            return Reader.IsDBNull(ordinal);
        }

        public T GetFieldValue<T>(int ordinal)
        {
            return Reader.GetFieldValue<T>(ordinal);
        }

        /// <summary>
        /// An unknown column name throws IndexOutOfRangeException rather than returning -1.
        /// </summary>
        public int GetOrdinal(string name)
        {
            return Reader.GetOrdinal(name);
        }

        public int FieldCount => Reader.FieldCount;
    }
}
