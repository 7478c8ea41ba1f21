// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): plain model classes,
// read and written with XmlSerializer.
using System.Collections.Generic;
using System.Xml.Serialization;
using IxveNor.Setup.Models.XML;

namespace IxveNor.Setup.Models.Installation
{
    /// <summary>A program of another maker that the setup offers.</summary>
    public class ExternProduct
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public double Position { get; set; }

        [XmlAttribute]
        public bool OnlyAt64Bit { get; set; }

        [XmlAttribute]
        public bool VisibleInUi { get; set; }

        public ComparablePath Icon { get; set; }

        /// <summary>The licence file, relative to the Required folder beside the setup.</summary>
        public ComparablePath LicenceFilePath { get; set; }

        [XmlArrayItem("Text")]
        public List<KeyValuePair> DisplayNames { get; set; }

        [XmlArrayItem("Text")]
        public List<KeyValuePair> Descriptions { get; set; }
    }

    /// <summary>A program that is only shown in the list; the setup does not install it.</summary>
    public class DummyProduct
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Position { get; set; }

        public ComparablePath IconPath { get; set; }

        [XmlArrayItem("Text")]
        public List<KeyValuePair> DisplayNames { get; set; } = new List<KeyValuePair>();

        [XmlArrayItem("Text")]
        public List<KeyValuePair> Descriptions { get; set; } = new List<KeyValuePair>();
    }

    /// <summary>A file of the setup; the text after the last '_' of its Hash is its size in bytes.</summary>
    public class CollectedFile
    {
        [XmlAttribute]
        public string Hash { get; set; }

        [XmlElement("Product")]
        public List<ProductSettings> ProductSettings { get; set; } = new List<ProductSettings>();
    }

    /// <summary>Where a file goes for one package.</summary>
    public class ProductSettings
    {
        [XmlAttribute]
        public string Product { get; set; }

        [XmlAttribute]
        public bool CanBeStartedFromUi { get; set; }

        public ComparablePath TargetPath { get; set; }

        [XmlArrayItem("Text")]
        public List<KeyValuePair> DisplayNames { get; set; }
    }
}
