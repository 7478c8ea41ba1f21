// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.BackgroundTasks;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Uninstall;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML.Functions;
using IxveNor.Translation.Text;

namespace IxveNor.Setup.Manager.Manager.Uninstall
{
    /// <summary>
    /// Removes a program by deleting the files that the installer recorded for it, and updates the
    /// record; an installation with no program left is taken out of the installations file.
    /// </summary>
    public class UninstallationManager : IUninstallationManager
    {
        private double progress;
        private bool uninstallationDone;

        private IUninstallRuntimeConfiguration RuntimeConfiguration { get; }
        private IUserProtocollLogger UserProtocollLogger { get; }
        private IBackupManager BackupManager { get; }
        private IFunctionsManager FunctionsManager { get; }

        public UninstallationManager(IUninstallRuntimeConfiguration runtimeConfiguration, IUserProtocollLogger userProtocollLogger, IBackupManager backupManager, IFunctionsManager functionsManager)
        {
            RuntimeConfiguration = runtimeConfiguration;
            UserProtocollLogger = userProtocollLogger;
            BackupManager = backupManager;
            FunctionsManager = functionsManager;
        }

        private List<PackageInfo> PackagesToUninstall()
        {
            var types = RuntimeConfiguration.GetAllPackagesToUninstall().Select(x => x.Type).ToList();
            return RuntimeConfiguration.GetInstallationInformation().Packages.Where(x => x.IsInstalled && types.Contains(x.Id)).ToList();
        }

        public Task<double> CalculateMaxProgress()
        {
            return Task.FromResult((double)PackagesToUninstall().Sum(x => x.Files.Count));
        }

        public Task<double> GetActualProgress()
        {
            return Task.FromResult(progress);
        }

        public bool IsUninstallationDone()
        {
            return uninstallationDone;
        }

        public void SetUninstallationDone()
        {
            uninstallationDone = true;
        }

        public Task ExecuteFunctions(Func<SetupFunction, bool> predicate)
        {
            var installation = RuntimeConfiguration.GetInstallationInformation();
            FunctionsManager.ExecuteFunctions(RuntimeConfiguration.GetInstallerSetup(installation.InstanceNumber).Functions.Where(predicate), RuntimeConfiguration.GetSetupVariables().ToList());
            return Task.CompletedTask;
        }

        public async Task<bool> UninstallProducts(Func<IComparablePath, string, Task<FileIsBlockedResult>> onFileBlocked)
        {
            foreach (var package in PackagesToUninstall())
            {
                UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("Deinstalliere {0}", package.Id), true);
                foreach (var file in package.Files.ToList())
                {
                    if (RuntimeConfiguration.UninstallationWasCanceledByUser())
                        return true;

                    if (!await FileTask.Run(() => File.Delete(file), file, (path, process) => onFileBlocked(path, process?.ProcessName)))
                        return false;

                    package.Files.Remove(file);
                    progress++;
                    DeleteEmptyDirectory(Path.GetDirectoryName(file));
                }

                package.IsInstalled = false;
            }

            return true;
        }

        /// <summary>A folder that the removal emptied goes too; one that cannot be deleted now is tried again at the end.</summary>
        private void DeleteEmptyDirectory(string directory)
        {
            if (!Directory.Exists(directory) || Directory.EnumerateFileSystemEntries(directory).Any())
                return;

            try
            {
                Directory.Delete(directory);
            }
            catch (IOException)
            {
                BackupManager.AddSkipped(directory);
            }
        }

        /// <summary>Writes what is left of the installation into the installations file.</summary>
        public Task<bool> FinishUninstallation()
        {
            RuntimeConfiguration.SaveInstallation(RuntimeConfiguration.GetInstallationInformation());
            return Task.FromResult(true);
        }
    }
}
