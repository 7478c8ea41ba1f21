// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): plain model classes,
// read and written with XmlSerializer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using IxveNor.Setup.Models.Interfaces;

namespace IxveNor.Setup.Models.Setup
{
    /// <summary>An installation on this machine, as the installations file records it.</summary>
    public class InstallationInformation
    {
        public string InstanceNumber { get; set; }

        [XmlIgnore]
        public Version Version { get; set; }

        [XmlElement(nameof(Version))]
        public string VersionText
        {
            get => Version?.ToString();
            set => Version = new Version(value);
        }

        public string InstallationspathAsString { get; set; }

        [XmlIgnore]
        public IComparablePath Installationspath => new ComparablePath(InstallationspathAsString);

        public string Localization { get; set; }

        public bool IsServerInstallation { get; set; }

        public bool? IsWorkplaceInstallation { get; set; }

        public bool IsSingleInstanceInstallation { get; set; }

        public string NameOfSingleInstanceInstallation { get; set; }

        public bool IsSingleInstanceSetup { get; set; }

        public bool IsIndependentModuleSetup { get; set; }

        public bool IsLegacyInstallation { get; set; }

        public bool IsLegacyCobra { get; set; }

        public string SqlInstanceName { get; set; }

        [XmlIgnore]
        public Version SupportedElsterVersion { get; set; } = new Version(0, 0, 0, 0);

        /// <summary>Set when the setup that reads this record is older than the installation.</summary>
        [XmlIgnore]
        public bool WouldBeDowngrade { get; set; }

        /// <summary>The setup file that installed it, kept for the uninstaller.</summary>
        public string SetupFile { get; set; }

        [XmlArrayItem("Package")]
        public List<PackageInfo> Packages { get; set; } = new List<PackageInfo>();

        [XmlIgnore]
        public bool HasStandardXml => File.Exists(StandardXmlPath);

        private string StandardXmlPath => Installationspath.Combine("Daten", "Update", "Standard.xml").NormalizedPath;

        /// <summary>The Version attribute of the Standard.xml's root element, 0 when it has none.</summary>
        public int GetStandardXmlVersion()
        {
            int.TryParse(XDocument.Load(StandardXmlPath).Root?.Attribute("Version")?.Value, out var version);
            return version;
        }

        public override string ToString()
        {
            return $"{InstanceNumber}: {Version} in {InstallationspathAsString} ({Localization}, Server: {IsServerInstallation}, Arbeitsplatz: {IsWorkplaceInstallation})";
        }
    }

    /// <summary>A package as an installation holds it.</summary>
    public class PackageInfo
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public bool IsInstalled { get; set; }

        [XmlAttribute]
        public bool IsVisible { get; set; }

        [XmlAttribute]
        public string VersionString { get; set; }

        [XmlIgnore]
        public Version Version => string.IsNullOrEmpty(VersionString) ? null : new Version(VersionString);

        [XmlAttribute]
        public string InternVersionString { get; set; }

        [XmlIgnore]
        public Version InternVersion => string.IsNullOrEmpty(InternVersionString) ? null : new Version(InternVersionString);

        [XmlIgnore]
        public bool AutomaticallyAddToInstallation { get; set; }

        /// <summary>The files that the installer copied for this package, removed by the uninstaller.</summary>
        [XmlElement("File")]
        public List<string> Files { get; set; } = new List<string>();
    }
}
