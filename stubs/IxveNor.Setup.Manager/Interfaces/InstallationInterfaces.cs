// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Diagnostics;
using System.Security;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.Manager.Installation;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML.Functions;

namespace IxveNor.Setup.Manager.Interfaces.Manager.Installation
{
    public interface IExternProgramsManager
    {
        ExternProgramsManager.NET_API_STATUS ValidatePassword(SecureString password);

        Task<bool> MetPasswordPolicy(ExternProgramsManager.NET_API_STATUS status);

        Task<bool> SqlPasswordMetRequirments(string password);

        Task<bool> StartDbCheckerAsync();

        void OpenFile(IComparablePath file);

        /// <summary>Returns an error text, or an empty one when the restore point was created.</summary>
        Task<string> CreateRestorePoint(string description);

        Task StartProcessAsync(ProcessStartInfo startInfo);
    }

    public interface IInstallationManager
    {
        Task<bool> ExecuteCheck(Func<ExecuteCheckResult, Task<bool>> onResult);

        Task<bool> SelectInstallationViaStartparameter();

        Task<double> CalculateMaxProgress();

        Task<double> GetActualProgress();

        bool IsInstallationDone();

        void SetInstallationDone();

        Task EncryptDatabaseSettings();

        Task WriteSetupLand();

        Task BackupRegistry();

        Task<bool> InstallExternPrograms();

        Task<bool> GetInstallationOfExternProductWasSuccessfull(string externProductName);

        Task CopyBrandingFile();

        Task ExecuteFunctions(Func<SetupFunction, bool> predicate);

        Task<bool> InstallProducts(Func<IComparablePath, BlockingProcess, Task<FileIsBlockedResult>> onFileBlocked);

        Task<bool> FinishIndependentProductInstallation();

        Task<bool> RemoveObsoleteOldFiles();

        Task<bool> FinishInstallation();

        Task<bool> CreateUninstall();

        Task CopySetupToTarget();

        Task CopyPartnerData();
    }
}
