// Stand-in for the maker's schema reader library IxveNor.StandardXmlReader (not part of this repository).
using IxveNor.StandardXmlReader.Models;
using System.Collections.Generic;
using System.Data;

namespace IxveNor.StandardXmlReader.Generator
{
    /// <summary>The whole Standard.xml: its tables, the blobkeys of the tables and the SQL scripts.</summary>
    public class DbSchema
    {
        public List<TabelleMitInfo> Tabellen { get; } = new List<TabelleMitInfo>();

        public List<BlobkeyMitInfo> Blobkeys { get; } = new List<BlobkeyMitInfo>();

        public List<SqlSkript> SqlSkripte { get; } = new List<SqlSkript>();
    }

    /// <summary>A column as the Standard.xml expects it in the database.</summary>
    public class ModelColumnInformation
    {
        public string Name { get; set; }
        public SqlDbType DatabaseType { get; set; }
        /// <summary>Characters of a text, or all digits of a decimal.</summary>
        public int MaximumLength { get; set; }
        /// <summary>Digits after the decimal point.</summary>
        public int NumberOfDigits { get; set; }
        public bool IsNullAllowed { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsPrimary { get; set; }
        public bool IsComputed { get; set; }
        public bool IsTimeStamp { get; set; }
        public string Collation { get; set; }
    }

    /// <summary>A SQL script of the Standard.xml, named after the object (e.g. a trigger) it creates.</summary>
    public class SqlSkript
    {
        public string Name { get; set; }
    }
}
