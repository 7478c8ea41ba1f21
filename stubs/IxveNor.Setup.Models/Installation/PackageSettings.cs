// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): plain model classes,
// read and written with XmlSerializer.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxveNor.Setup.Models.XML;

namespace IxveNor.Setup.Models.Installation
{
    /// <summary>A package of the setup; its files lie in Packages\&lt;Type&gt; beside the setup.</summary>
    public class PackageSettings
    {
        [XmlAttribute]
        public string Type { get; set; }

        [XmlAttribute]
        public string Art { get; set; }

        /// <summary>Version of the package when it has its own; otherwise it takes the setup's.</summary>
        [XmlAttribute(nameof(Version))]
        public string VersionText { get; set; }

        [XmlIgnore]
        public Version InternVersion { get; set; }

        [XmlAttribute(nameof(InternVersion))]
        public string InternVersionText
        {
            get => InternVersion?.ToString();
            set => InternVersion = new Version(value);
        }

        public PackageConfiguration Configuration { get; set; } = new PackageConfiguration();

        public List<Variable> Variables { get; set; } = new List<Variable>();

        public Version Version(Version setupVersion)
        {
            return string.IsNullOrEmpty(VersionText) ? setupVersion : new Version(VersionText);
        }

        /// <summary>The condition under which the package is listed.</summary>
        public string GetVisibleInProductsList()
        {
            return Configuration.VisibleInProductsList;
        }
    }

    public class PackageConfiguration
    {
        public string Position { get; set; }

        public ComparablePath Icon { get; set; }

        public string VisibleInProductsList { get; set; }

        public bool HasOwnStatusDetection { get; set; }

        public bool InstallationStatusCanNotBeChanged { get; set; }

        public bool MustBeActualized { get; set; }

        public bool ComServerCapable { get; set; }

        public IndependentProduct IndependentProduct { get; set; }

        [XmlArrayItem("Text")]
        public List<KeyValuePair> DisplayNames { get; set; } = new List<KeyValuePair>();

        [XmlArrayItem("Text")]
        public List<KeyValuePair> Descriptions { get; set; } = new List<KeyValuePair>();

        /// <summary>Types of packages listed under this one.</summary>
        [XmlArrayItem("Feature")]
        public List<string> Features { get; set; } = new List<string>();

        /// <summary>Types of packages that this one needs; they are installed with it.</summary>
        [XmlArrayItem("Package")]
        public List<string> Requires { get; set; } = new List<string>();

        [XmlArrayItem("StartButton")]
        public List<StartButton> StartButtons { get; set; } = new List<StartButton>();
    }

    /// <summary>A package that is installed as an installation of its own.</summary>
    public class IndependentProduct
    {
        [XmlAttribute]
        public string Name { get; set; }
    }

    public class StartButton
    {
        public ComparablePath ExePath { get; set; }

        /// <summary>Path of the exe of a web program, whose URL is opened.</summary>
        public string Url { get; set; }
    }
}
