// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): plain model classes,
// read and written with XmlSerializer.
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML
{
    /// <summary>A setup variable; "[Name]" in a path or condition stands for its Result.</summary>
    public class Variable
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Result { get; set; }
    }
}
