// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): plain model classes,
// read and written with XmlSerializer.
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.XML.Functions
{
    /// <summary>A function of the setup and when it runs.</summary>
    [XmlInclude(typeof(GetUrlFromExePath))]
    public class SetupFunction
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public bool ExecuteAtInstallation { get; set; }

        [XmlAttribute]
        public bool ExecuteAtUninstallation { get; set; }

        [XmlAttribute]
        public bool Before { get; set; }

        [XmlAttribute]
        public bool After { get; set; }

        [XmlAttribute]
        public bool AtStart { get; set; }
    }
}
