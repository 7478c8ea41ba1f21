// Stand-in for the maker's installer engine (IxveNor.Setup.Models, not part of this repository): plain model classes,
// read and written with XmlSerializer.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Models.XML.Functions;

namespace IxveNor.Setup.Models.Configuration
{
    /// <summary>The setup definition, read from the setup file beside the program.</summary>
    public class InstallerSetup
    {
        public string CompanyName { get; set; }

        public string VariantName { get; set; }

        [XmlIgnore]
        public Version Version { get; set; }

        [XmlElement(nameof(Version))]
        public string VersionText
        {
            get => Version?.ToString();
            set => Version = new Version(value);
        }

        public bool ShowBuildNumber { get; set; }

        public ComparablePath BrandingLogo { get; set; }

        public LanguageSettings LanguageSettings { get; set; }

        public DatabaseSettings DatabaseSettings { get; set; }

        public bool CheckOpenProcesses { get; set; }

        public bool WorkplaceInstallationIsPossible { get; set; }

        public bool CanStartDBChecker { get; set; }

        public bool ExtraOptionsAreAvailable { get; set; }

        public string MinimumStandardXmlVersion { get; set; }

        public string MinimumVersionAsText { get; set; }

        [XmlArrayItem("Dialog")]
        public List<string> Dialogs { get; set; } = new List<string>();

        [XmlArrayItem("Package")]
        public List<PackageSettings> Packages { get; set; } = new List<PackageSettings>();

        [XmlArrayItem("Product")]
        public List<ExternProduct> ExternProducts { get; set; } = new List<ExternProduct>();

        [XmlArrayItem("Product")]
        public List<DummyProduct> DummyProducts { get; set; } = new List<DummyProduct>();

        [XmlArrayItem("File")]
        public List<CollectedFile> FileInformations { get; set; } = new List<CollectedFile>();

        public List<Variable> Variables { get; set; } = new List<Variable>();

        [XmlArrayItem("Function")]
        public List<SetupFunction> Functions { get; set; } = new List<SetupFunction>();

        /// <summary>Programs that must be closed before the installation.</summary>
        [XmlArrayItem("Process")]
        public List<OpenProcess> ProcessesToClose { get; set; } = new List<OpenProcess>();
    }

    public class LanguageSettings
    {
        public string Kuerzel { get; set; }

        public string ConvertableTo { get; set; }

        public string AlternativeCompanyName { get; set; }

        public Sidebar Sidebar { get; set; } = new Sidebar();
    }

    /// <summary>The contact lines beside the wizard.</summary>
    public class Sidebar
    {
        [XmlElement("Line")]
        public List<SidebarLine> Lines { get; set; } = new List<SidebarLine>();
    }

    public class SidebarLine
    {
        [XmlText]
        public string Text { get; set; }
    }

    public class DatabaseSettings
    {
        /// <summary>The extern product that installs the database server.</summary>
        public string Name { get; set; }

        public string StandardPassword { get; set; }
    }
}
