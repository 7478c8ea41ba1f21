/*
 * Carries one finding: database, table, identifying column and row id, a key and the error text.
 */
namespace DBChecker.Models
{
    public class ErrorRecord
    {
        public string Database { get; set; }

        public string Table { get; set; }

        public string IdColumn { get; set; }

        public int Id { get; set; }

        public string Key { get; set; }

        public string ErrorText { get; set; }
    }
}
