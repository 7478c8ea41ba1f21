/*
 * Names a database and holds its table list, created empty and never replaced.
 */
using System.Collections.Generic;

namespace DBChecker.Models
{
    public class Database
    {
        public Database(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public List<Table> Tables { get; } = new List<Table>();
    }
}
