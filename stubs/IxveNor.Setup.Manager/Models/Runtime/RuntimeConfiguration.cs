// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.DTO;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;

namespace IxveNor.Setup.Manager.Models.Runtime
{
    /// <summary>
    /// What both programs share: the setup file beside the program and the installations file,
    /// where the installer records each installation and the uninstaller finds it.
    /// </summary>
    public abstract class RuntimeConfiguration : IRuntimeConfiguration
    {
        private InstallerSetup setupConfiguration;

        protected RuntimeConfiguration(IRuntimeInformations runtimeInformations)
        {
            RuntimeInformations = runtimeInformations;
        }

        protected IRuntimeInformations RuntimeInformations { get; }

        protected InstallationInformation SelectedInstallation { get; set; }

        protected List<InstallationInformation> Installations { get; set; } = new List<InstallationInformation>();

        protected List<string> SelectedProgramIds { get; set; } = new List<string>();

        public string InstallationsFile { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IxveNor", "Setup", "Installations.xml");

        public InstallerSetup GetSetupConfiguration()
        {
            return setupConfiguration ??= ReadSetup(RuntimeInformations.GetExecutingDirectory().Combine("Setup.xml").NormalizedPath);
        }

        public Icons GetIcons()
        {
            return new Icons(new ComparablePath(RuntimeInformations.GetExecutingDirectory().Combine("Icons").NormalizedPath));
        }

        public InstallationInformation GetInstallationInformation()
        {
            return SelectedInstallation;
        }

        public IEnumerable<InstallationInformation> GetInstallations()
        {
            return Installations;
        }

        public virtual IEnumerable<Variable> GetSetupVariables()
        {
            return GetSetupConfiguration().Variables;
        }

        public virtual void SetSelectedProgramIds(IEnumerable<string> ids)
        {
            SelectedProgramIds = ids.ToList();
        }

        public void SaveInstallation(InstallationInformation installation)
        {
            var installations = ReadInstallations();
            installations.RemoveAll(x => x.InstanceNumber == installation.InstanceNumber);
            if (installation.Packages.Any(x => x.IsInstalled))
                installations.Add(installation);

            Directory.CreateDirectory(Path.GetDirectoryName(InstallationsFile));
            using var stream = File.Create(InstallationsFile);
            new XmlSerializer(typeof(InstallationsFile)).Serialize(stream, new InstallationsFile { Installations = installations });
        }

        protected List<InstallationInformation> ReadInstallations()
        {
            if (!File.Exists(InstallationsFile))
                return new List<InstallationInformation>();

            using var stream = File.OpenRead(InstallationsFile);
            return ((InstallationsFile)new XmlSerializer(typeof(InstallationsFile)).Deserialize(stream)).Installations;
        }

        protected static InstallerSetup ReadSetup(string file)
        {
            using var stream = File.OpenRead(file);
            return (InstallerSetup)new XmlSerializer(typeof(InstallerSetup)).Deserialize(stream);
        }
    }
}
