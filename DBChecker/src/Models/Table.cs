/*
 * Names a table and holds its column list, created empty and never replaced; the debugger shows
 * the name.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace DBChecker.Models
{
    [DebuggerDisplay("{Name}")]
    public class Table
    {
        public Table(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public List<Column> Columns { get; } = new List<Column>();
    }
}
