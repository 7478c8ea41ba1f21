// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxveNor.Setup.Models.Configuration;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML.Functions;

namespace IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller
{
    public interface IUninstallRuntimeConfiguration : IRuntimeConfiguration
    {
        /// <summary>Reads the installations that the installer recorded.</summary>
        Task LoadInstallationsFromUninstallerDatabase();

        /// <summary>Drops the recorded installations whose folder is gone.</summary>
        Task ValidateInstallationsFromUninstallerDatabase();

        /// <summary>The setup definition that installed the installation.</summary>
        InstallerSetup GetInstallerSetup(string instanceNumber);

        void SetInstallationToUninstall(InstallationInformation installation);

        IEnumerable<PackageSettings> GetAllPackagesToUninstall();

        void SetUninstallationWasCanceledByUser();

        bool UninstallationWasCanceledByUser();
    }
}

namespace IxveNor.Setup.Manager.Interfaces.Manager.Uninstall
{
    public interface IUninstallationManager
    {
        Task<double> CalculateMaxProgress();

        Task<double> GetActualProgress();

        bool IsUninstallationDone();

        void SetUninstallationDone();

        Task ExecuteFunctions(Func<SetupFunction, bool> predicate);

        /// <summary>False when the answer to a held file (its path and the name of the process holding it) cancels the removal.</summary>
        Task<bool> UninstallProducts(Func<IComparablePath, string, Task<FileIsBlockedResult>> onFileBlocked);

        Task<bool> FinishUninstallation();
    }
}
