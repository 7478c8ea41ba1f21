// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): plain model classes,
// read and written with XmlSerializer.
using System.Collections.Generic;
using System.Xml.Serialization;
using IxveNor.Setup.Models.Setup;

namespace IxveNor.Setup.Models.DTO
{
    /// <summary>The installations file: every installation that the setup recorded on this machine.</summary>
    [XmlRoot("Installations")]
    public class InstallationsFile
    {
        [XmlElement("Installation")]
        public List<InstallationInformation> Installations { get; set; } = new List<InstallationInformation>();
    }
}
