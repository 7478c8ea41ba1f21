/*
 * Wraps the loaded DbSchema. It looks up columns, schema details and blob keys by table name, and
 * returns the SQL scripts held in the definition.
 */
using IxveNor.StandardXmlReader.Generator;
using IxveNor.StandardXmlReader.Models;
using System.Collections.Generic;

namespace DBChecker.Interfaces
{
    public interface IStandardXmlManager
    {
        DbSchema DbSchema { get; set; }
        List<ModelColumnInformation> GetTableColumns(string name);
        List<SqlSkript> GetSqlScripts();
        TabelleMitInfo GetTableDatabaseSchema(string name);
        BlobkeyMitInfo GetTableBlobkey(string tableName);
    }
}
