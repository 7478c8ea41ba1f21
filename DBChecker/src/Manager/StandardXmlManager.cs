using DBChecker.Interfaces;
using IxveNor.StandardXmlReader.Generator;
using IxveNor.StandardXmlReader.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBChecker.Manager
{
    /// <summary>
    /// Lookups over the loaded standard.xml. Table names are matched ignoring case, because the
    /// callers pass the database's spelling or an upper-case name.
    /// </summary>
    public class StandardXmlManager : IStandardXmlManager
    {
        public DbSchema DbSchema { get; set; }

        public List<ModelColumnInformation> GetTableColumns(string name)
        {
            return GetTableDatabaseSchema(name)?.Spalten;
        }

        public List<SqlSkript> GetSqlScripts()
        {
            return DbSchema.SqlSkripte;
        }

        public TabelleMitInfo GetTableDatabaseSchema(string name)
        {
            return DbSchema.Tabellen.FirstOrDefault(x => string.Equals(x.Tabelle.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public BlobkeyMitInfo GetTableBlobkey(string tableName)
        {
            return DbSchema.Blobkeys.FirstOrDefault(x => string.Equals(x.Tabelle, tableName, StringComparison.OrdinalIgnoreCase));
        }
    }
}
