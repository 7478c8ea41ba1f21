/*
 * Holds one column's name, data type and optional length, precision and scale; the debugger shows
 * its name.
 */
using System.Diagnostics;

namespace DBChecker.Models
{
    [DebuggerDisplay("{Name}")]
    public class Column
    {
        public string Name { get; set; }

        public string DataType { get; set; }

        public int? MaxLength { get; set; }

        public int? NumericPrecision { get; set; }

        public int? NumericScale { get; set; }
    }
}
