// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): plain model classes,
// read and written with XmlSerializer.
using System.Xml.Serialization;

namespace IxveNor.Setup.Models.Setup
{
    /// <summary>A program that must be closed before the setup goes on; Name is its process name.</summary>
    public class OpenProcess
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string IconName { get; set; }

        [XmlAttribute]
        public string Description { get; set; }

        public ComparablePath IconPath { get; set; }
    }

    /// <summary>A picture of the slideshow shown while the setup installs.</summary>
    public class SlideShowElement
    {
        public string Base64String { get; set; }

        public string Link { get; set; }
    }

    /// <summary>The process that holds a file, when it is known.</summary>
    public class BlockingProcess
    {
        public string ProcessName { get; set; }
    }

    /// <summary>The setup's start parameters: /nobackup, /installpath "folder", /ini.</summary>
    public class Startparameter
    {
        public bool NoBackup { get; set; }

        public string AutomaticInstallationInstallPath { get; set; }

        public bool AutomaticInstallWithIniFile { get; set; }
    }

    /// <summary>The folder of the setup's icons; icon paths are relative to it.</summary>
    public class Icons
    {
        public Icons(ComparablePath directory)
        {
            Directory = directory;
        }

        public ComparablePath Directory { get; }
    }
}
