// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): plain model classes,
// read and written with XmlSerializer.
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML
{
    /// <summary>A text for one language: Key is the culture name (e.g. de-DE), Value the text.</summary>
    public class KeyValuePair
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
