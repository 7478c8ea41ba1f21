// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System.Collections.Generic;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Setup;

namespace IxveNor.Setup.Manager.Interfaces.Runtime.Installer
{
    public interface ISetupRuntimeConfiguration : IRuntimeConfiguration
    {
        Task<bool> LoadInstallations();

        /// <summary>Chooses the installation to update, or a new one with null; resetOptions takes the options from it.</summary>
        void SetUpdateInstallation(InstallationInformation installation, bool resetOptions);

        IInstallationOptions GetInstallationOptions();

        IEnumerable<PackageInfo> GetSinglePackageInstallations();

        IEnumerable<PackageSettings> GetSelectedPackageSettings();

        /// <summary>The selected packages and every package that they require.</summary>
        IEnumerable<PackageSettings> GetAllPackagesToInstall();

        IEnumerable<ExternProduct> GetSelectedExternProducts();

        Startparameter GetStartparameter();

        bool InstallationWasCanceled();

        bool InstallationWasCanceledByUser();

        /// <summary>Cancels the installation; byUser tells a cancel of the user from one after an error.</summary>
        void SetInstallationWasCanceled(bool byUser);
    }

    public interface IInstallationOptions
    {
        IEnumerable<IInstallationPath> InstallationsPath { get; }

        string SqlPassword { get; set; }

        string SqlInstanceName { get; }

        bool ShouldCreateDesktopIcons { get; set; }

        bool ShouldCreateProgramIcons { get; set; }

        bool ShouldRegisterAsProgramsComServer { get; set; }

        bool CreateSystemRestorePoint { get; set; }

        bool IsServerInstallation { get; set; }

        bool? IsWorkplaceInstallation { get; set; }
    }

    public interface IInstallationPath
    {
        string Path { get; set; }

        bool IsStatic { get; }

        bool IsMainPath { get; }

        string ProductName { get; }

        string DisplayName { get; }

        string VariableName { get; }
    }
}
