// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System.Collections.Generic;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models.Setup;

namespace IxveNor.Setup.Manager.Models.Runtime
{
    /// <summary>The choices for an installation; an update starts from what its record holds.</summary>
    public class InstallationOptions : IInstallationOptions
    {
        public InstallationOptions(string mainPath, InstallationInformation installation, string sqlPassword)
        {
            InstallationsPath = new List<IInstallationPath> { new InstallationPath { Path = mainPath } };
            IsServerInstallation = installation?.IsServerInstallation ?? true;
            IsWorkplaceInstallation = installation == null ? true : installation.IsWorkplaceInstallation;
            SqlInstanceName = installation?.SqlInstanceName;
            SqlPassword = sqlPassword;
        }

        public IEnumerable<IInstallationPath> InstallationsPath { get; }

        public string SqlPassword { get; set; }

        public string SqlInstanceName { get; }

        public bool ShouldCreateDesktopIcons { get; set; } = true;

        public bool ShouldCreateProgramIcons { get; set; } = true;

        public bool ShouldRegisterAsProgramsComServer { get; set; }

        public bool CreateSystemRestorePoint { get; set; }

        public bool IsServerInstallation { get; set; }

        public bool? IsWorkplaceInstallation { get; set; }
    }

    public class InstallationPath : IInstallationPath
    {
        public string Path { get; set; }

        public bool IsStatic { get; set; }

        /// <summary>A path without a variable is the main installation path.</summary>
        public bool IsMainPath => string.IsNullOrWhiteSpace(VariableName);

        public string ProductName { get; set; }

        public string DisplayName { get; set; }

        public string VariableName { get; set; }
    }
}
