// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): plain model classes,
// read and written with XmlSerializer.
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Functions
{
    /// <summary>Finds the URL of a web program from the path of its exe.</summary>
    public class GetUrlFromExePath : SetupFunction
    {
        [XmlAttribute]
        public string ExeFilePath { get; set; }
    }
}
