// Stand-in for the maker's schema reader library IxveNor.StandardXmlReader (not part of this repository).
using IxveNor.StandardXmlReader.Generator;
using System.Collections.Generic;

namespace IxveNor.StandardXmlReader.Models
{
    /// <summary>A table of the Standard.xml with the column information of its fields.</summary>
    public class TabelleMitInfo
    {
        public Tabelle Tabelle { get; set; }
        public List<ModelColumnInformation> Spalten { get; set; }
    }

    /// <summary>The blobkey (short name) of a table.</summary>
    public class BlobkeyMitInfo
    {
        public string Name { get; set; }
        public string Tabelle { get; set; }
    }

    public class Tabelle
    {
        public string Name { get; set; }
        /// <summary>The ID column when it is not named &lt;Name&gt;_ID.</summary>
        public string ViewIDFeld { get; set; }
        public Felder Felder { get; set; }
        public List<Index> Indizes { get; set; }
        public List<Fremdschluessel> FremdschluesselList { get; set; }
    }

    public class Felder
    {
        public Feld[] Items { get; set; }
    }

    public class Feld
    {
        public string Name { get; set; }
        public string Collation { get; set; }
        public StandardXmlDatenTyp Datentyp { get; set; }
    }

    public class Index
    {
        public bool IstEindeutig { get; set; }
        public IEnumerable<string> Feldnamen { get; set; }
        /// <summary>Condition (without WHERE) that limits the index to some rows, or null.</summary>
        public string WhereSql { get; set; }
    }

    public class Fremdschluessel
    {
        public bool Inaktiv { get; set; }
        public string Primaertabelle { get; set; }
        public List<Feldpaar> Feldpaare { get; set; }
    }

    public class Feldpaar
    {
        public string Fremdfeld { get; set; }
        public string Primaerfeld { get; set; }
    }

    public enum StandardXmlDatenTyp
    {
        /// <summary>The field's Typ says all.</summary>
        Standard,
        /// <summary>A date kept in a datetime column; a time in it will be lost.</summary>
        DateVeraltet
    }
}
