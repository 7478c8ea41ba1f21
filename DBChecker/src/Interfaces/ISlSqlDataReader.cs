/*
 * Exposes a subset of row-reading members that match the names of ADO.NET's data reader members.
 * Callbacks use it to advance rows and read the current row's fields by ordinal.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DBChecker.Interfaces
{
    public interface ISlSqlDataReader
    {
        bool HasRows { get; }
        Task<bool> ReadAsync(CancellationToken cancellationToken = default(CancellationToken));
        object GetValue(int ordinal);
        byte GetByte(int ordinal);
        int GetInt32(int ordinal);
        double GetDouble(int ordinal);
        string GetString(int ordinal);
        bool IsDBNull(int ordinal);
        int GetOrdinal(string name);
        T GetFieldValue<T>(int ordinal);
        int FieldCount { get; }
    }
}
