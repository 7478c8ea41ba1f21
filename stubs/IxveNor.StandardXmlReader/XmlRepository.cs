// Stand-in for the maker's schema reader library IxveNor.StandardXmlReader (not part of this repository):
// a small working replacement that reads a plain Standard.xml format of its own.
using IxveNor.StandardXmlReader.Generator;
using IxveNor.StandardXmlReader.Models;
using System;
using System.Data;
using System.Linq;
using System.Xml.Linq;

namespace IxveNor.StandardXmlReader
{
    /// <summary>
    /// Reads the Standard.xml the locator points at. Its root DbSchema carries the schema's Version
    /// (a whole number, which the installer compares) and holds Tabelle, Blobkey and SqlSkript elements:
    /// - Tabelle: Name, ViewIDFeld; children Feld, Index, Fremdschluessel.
    /// - Feld: Name, Typ (a SqlDbType name; Timestamp marks the row version), Laenge,
    ///   Nachkommastellen, Collation, Datentyp (a StandardXmlDatenTyp name) and the flags
    ///   NullErlaubt, Identitaet, Primaer, Berechnet ("true"/"false").
    /// - Index: Felder (names separated by ';'), Eindeutig, Where (a condition without WHERE).
    /// - Fremdschluessel: Primaertabelle, Inaktiv; children Feldpaar with Fremdfeld and Primaerfeld.
    /// - Blobkey: Name and the Tabelle it belongs to. SqlSkript: Name of the created object.
    /// </summary>
    public class XmlRepository
    {
        private readonly XmlLocator _locator;

        public XmlRepository(XmlLocator locator)
        {
            _locator = locator;
        }

        /// <param name="withSqlScripts">false leaves the SQL script list empty.</param>
        public DbSchema ReadDbSchema(bool withSqlScripts)
        {
            var root = XDocument.Load(_locator.GetStandardXmlFullFileName()).Root;
            var schema = new DbSchema();
            schema.Tabellen.AddRange(root.Elements("Tabelle").Select(ReadTabelle));
            schema.Blobkeys.AddRange(root.Elements("Blobkey").Select(x => new BlobkeyMitInfo
            {
                Name = (string)x.Attribute("Name"),
                Tabelle = (string)x.Attribute("Tabelle")
            }));
            if (withSqlScripts)
            {
                schema.SqlSkripte.AddRange(root.Elements("SqlSkript").Select(x => new SqlSkript { Name = (string)x.Attribute("Name") }));
            }
            return schema;
        }

        private static TabelleMitInfo ReadTabelle(XElement tabelle)
        {
            var felder = tabelle.Elements("Feld").ToList();
            return new TabelleMitInfo
            {
                Tabelle = new Tabelle
                {
                    Name = (string)tabelle.Attribute("Name"),
                    ViewIDFeld = (string)tabelle.Attribute("ViewIDFeld"),
                    Felder = new Felder
                    {
                        Items = felder.Select(x => new Feld
                        {
                            Name = (string)x.Attribute("Name"),
                            Collation = (string)x.Attribute("Collation"),
                            Datentyp = (StandardXmlDatenTyp)Enum.Parse(typeof(StandardXmlDatenTyp), (string)x.Attribute("Datentyp") ?? nameof(StandardXmlDatenTyp.Standard))
                        }).ToArray()
                    },
                    Indizes = tabelle.Elements("Index").Select(x => new Index
                    {
                        IstEindeutig = Flag(x, "Eindeutig"),
                        Feldnamen = ((string)x.Attribute("Felder")).Split(';'),
                        WhereSql = (string)x.Attribute("Where")
                    }).ToList(),
                    FremdschluesselList = tabelle.Elements("Fremdschluessel").Select(x => new Fremdschluessel
                    {
                        Inaktiv = Flag(x, "Inaktiv"),
                        Primaertabelle = (string)x.Attribute("Primaertabelle"),
                        Feldpaare = x.Elements("Feldpaar").Select(y => new Feldpaar
                        {
                            Fremdfeld = (string)y.Attribute("Fremdfeld"),
                            Primaerfeld = (string)y.Attribute("Primaerfeld")
                        }).ToList()
                    }).ToList()
                },
                Spalten = felder.Select(x =>
                {
                    var typ = (SqlDbType)Enum.Parse(typeof(SqlDbType), (string)x.Attribute("Typ"), true);
                    return new ModelColumnInformation
                    {
                        Name = (string)x.Attribute("Name"),
                        DatabaseType = typ,
                        MaximumLength = (int?)x.Attribute("Laenge") ?? 0,
                        NumberOfDigits = (int?)x.Attribute("Nachkommastellen") ?? 0,
                        IsNullAllowed = Flag(x, "NullErlaubt"),
                        IsIdentity = Flag(x, "Identitaet"),
                        IsPrimary = Flag(x, "Primaer"),
                        IsComputed = Flag(x, "Berechnet"),
                        IsTimeStamp = typ == SqlDbType.Timestamp,
                        Collation = (string)x.Attribute("Collation")
                    };
                }).ToList()
            };
        }

        private static bool Flag(XElement element, string name)
        {
            return (bool?)element.Attribute(name) ?? false;
        }
    }
}
