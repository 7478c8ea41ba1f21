// Stand-in for the maker's installer engine (IxveNor.Setup.Manager, not part of this repository): a plain
// replacement that lets the installer's and uninstaller's own code run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxveNor.Setup.Manager.BackgroundTasks;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML.Functions;
using IxveNor.Translation.Text;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Manager.Manager.Installation
{
    /// <summary>
    /// Installs a package by copying the files of Packages\&lt;Type&gt; beside the setup into the main
    /// installation path and records the installation for updates and for the uninstaller.
    /// Windows-only steps (registry, database encryption, extern setups) are not rebuilt.
    /// </summary>
    public class InstallationManager : IInstallationManager
    {
        private readonly Dictionary<string, List<string>> copiedFiles = new Dictionary<string, List<string>>();
        private InstallationInformation record;
        private double progress;
        private bool installationDone;

        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        private IRuntimeInformations RuntimeInformations { get; }
        private IUserProtocollLogger UserProtocollLogger { get; }
        private IBackupManager BackupManager { get; }
        private IFunctionsManager FunctionsManager { get; }
        private ILogger Logger { get; }

        public InstallationManager(ISetupRuntimeConfiguration runtimeConfiguration, IRuntimeInformations runtimeInformations, IUserProtocollLogger userProtocollLogger, IBackupManager backupManager, IFunctionsManager functionsManager, ILogger logger)
        {
            RuntimeConfiguration = runtimeConfiguration;
            RuntimeInformations = runtimeInformations;
            UserProtocollLogger = userProtocollLogger;
            BackupManager = backupManager;
            FunctionsManager = functionsManager;
            Logger = logger;
        }

        private string SetupDirectory => RuntimeInformations.GetExecutingDirectory().NormalizedPath;

        private string MainPath => new ComparablePath(RuntimeConfiguration.GetInstallationOptions().InstallationsPath.First(x => x.IsMainPath).Path).NormalizedPath;

        private bool KeepBackup => !RuntimeConfiguration.GetStartparameter().NoBackup;

        private string PackageDirectory(PackageSettings package) => Path.Combine(SetupDirectory, "Packages", package.Type);

        private string DisplayName(PackageSettings package) => package.Configuration.DisplayNames.FirstOrDefault(x => x.Key == RuntimeInformations.GetLocalizationName())?.Value ?? package.Type;

        private Task NotRebuilt(string step)
        {
            Logger.LogInformation("{step} wird von diesem Setup nicht ausgeführt.", step);
            return Task.CompletedTask;
        }

        public Task<bool> ExecuteCheck(Func<ExecuteCheckResult, Task<bool>> onResult)
        {
            return onResult(ExecuteCheckResult.Valid);
        }

        /// <summary>
        /// /installpath "folder" chooses the installation in that folder, or a new one there; /ini reads
        /// InstallPath= and Programs= (types, separated by commas) from Setup.ini beside the setup.
        /// Without a list the installed programs of the installation, or all packages, are chosen.
        /// </summary>
        public async Task<bool> SelectInstallationViaStartparameter()
        {
            var startparameter = RuntimeConfiguration.GetStartparameter();
            var installPath = startparameter.AutomaticInstallationInstallPath;
            IEnumerable<string> programs = null;
            var iniFile = Path.Combine(SetupDirectory, "Setup.ini");
            if (startparameter.AutomaticInstallWithIniFile && File.Exists(iniFile))
            {
                var settings = File.ReadAllLines(iniFile).Where(x => x.Contains("=")).ToDictionary(x => x.Split('=')[0].Trim(), x => x.Substring(x.IndexOf('=') + 1).Trim(), StringComparer.OrdinalIgnoreCase);
                installPath ??= settings.TryGetValue("InstallPath", out var path) ? path : null;
                programs = settings.TryGetValue("Programs", out var list) ? list.Split(',').Select(x => x.Trim()) : null;
            }

            if (string.IsNullOrWhiteSpace(installPath))
                return false;

            await RuntimeConfiguration.LoadInstallations();
            var installation = RuntimeConfiguration.GetInstallations().FirstOrDefault(x => x.Installationspath.IsEqual(new ComparablePath(installPath)));
            RuntimeConfiguration.SetUpdateInstallation(installation, true);
            RuntimeConfiguration.GetInstallationOptions().InstallationsPath.First(x => x.IsMainPath).Path = installPath;
            RuntimeConfiguration.SetSelectedProgramIds(programs
                ?? installation?.Packages.Where(x => x.IsInstalled).Select(x => x.Id)
                ?? RuntimeConfiguration.GetSetupConfiguration().Packages.Select(x => x.Type));
            return true;
        }

        /// <summary>The number of files to copy.</summary>
        public Task<double> CalculateMaxProgress()
        {
            var directories = RuntimeConfiguration.GetAllPackagesToInstall().Select(PackageDirectory).ToList();
            return Task.Run(() => (double)directories.Where(Directory.Exists).Sum(x => Directory.GetFiles(x, "*", SearchOption.AllDirectories).Length));
        }

        public Task<double> GetActualProgress()
        {
            return Task.FromResult(progress);
        }

        public bool IsInstallationDone()
        {
            return installationDone;
        }

        public void SetInstallationDone()
        {
            installationDone = true;
        }

        public Task EncryptDatabaseSettings() => NotRebuilt("Das Verschlüsseln der Datenbankeinstellungen");

        public Task WriteSetupLand() => NotRebuilt("Das Schreiben der Sprachversion in die Registry");

        public Task BackupRegistry() => NotRebuilt("Die Sicherung der Registry");

        /// <summary>Setups of other makers are not run by this stand-in; each chosen one is reported as not installed.</summary>
        public Task<bool> InstallExternPrograms()
        {
            var products = RuntimeConfiguration.GetSelectedExternProducts().ToList();
            foreach (var product in products)
                UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("{0} wird von diesem Setup nicht installiert.", product.Name), false);
            return Task.FromResult(!products.Any());
        }

        public Task<bool> GetInstallationOfExternProductWasSuccessfull(string externProductName)
        {
            return Task.FromResult(false);
        }

        public Task CopyBrandingFile()
        {
            return Task.Run(() => FileTask.CopyDirectory(Path.Combine(SetupDirectory, "Branding"), Path.Combine(MainPath, "Branding"), file => BackupManager.SaveBeforeChange(file, KeepBackup)));
        }

        public Task ExecuteFunctions(Func<SetupFunction, bool> predicate)
        {
            FunctionsManager.ExecuteFunctions(RuntimeConfiguration.GetSetupConfiguration().Functions.Where(predicate), RuntimeConfiguration.GetSetupVariables().ToList());
            return Task.CompletedTask;
        }

        /// <summary>
        /// Copies the files of every package to install; a held file goes to onFileBlocked. False when
        /// that answer cancels the setup; a cancel of the user stops the copying.
        /// </summary>
        public async Task<bool> InstallProducts(Func<IComparablePath, BlockingProcess, Task<FileIsBlockedResult>> onFileBlocked)
        {
            var mainPath = MainPath;
            var keepBackup = KeepBackup;
            foreach (var package in RuntimeConfiguration.GetAllPackagesToInstall())
            {
                UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("Installiere {0}", DisplayName(package)), true);
                var files = copiedFiles[package.Type] = new List<string>();
                var source = PackageDirectory(package);
                if (!Directory.Exists(source))
                    continue;

                foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
                {
                    if (RuntimeConfiguration.InstallationWasCanceled())
                        return true;

                    var target = Path.Combine(mainPath, file.Substring(source.Length).TrimStart(Path.DirectorySeparatorChar));
                    var copied = await FileTask.Run(() =>
                    {
                        BackupManager.SaveBeforeChange(target, keepBackup);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(file, target, true);
                    }, target, onFileBlocked);
                    if (!copied)
                    {
                        UserProtocollLogger.LogProtocoll(() => Uebersetzung.FormatTT("Die Installation von {0} wurde abgebrochen.", DisplayName(package)), false);
                        return false;
                    }

                    Logger.LogDebug("Kopiert: {file}", target);
                    files.Add(target);
                    progress++;
                }
            }

            return true;
        }

        public Task<bool> FinishIndependentProductInstallation()
        {
            return Task.FromResult(true);
        }

        /// <summary>Deletes the files of an updated package that its new version no longer has.</summary>
        public async Task<bool> RemoveObsoleteOldFiles()
        {
            var installation = RuntimeConfiguration.GetInstallationInformation();
            if (installation == null)
                return true;

            var newFiles = new HashSet<string>(copiedFiles.Values.SelectMany(x => x), StringComparer.OrdinalIgnoreCase);
            var obsoleteFiles = installation.Packages.Where(x => copiedFiles.ContainsKey(x.Id)).SelectMany(x => x.Files).Where(x => !newFiles.Contains(x) && File.Exists(x)).ToList();
            var allDeleted = true;
            foreach (var file in obsoleteFiles)
            {
                try
                {
                    await Task.Run(() =>
                    {
                        BackupManager.SaveBeforeChange(file, KeepBackup);
                        File.Delete(file);
                    });
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    BackupManager.AddSkipped(file);
                    allDeleted = false;
                }
            }

            return allDeleted;
        }

        /// <summary>Builds the record of the installation with the packages and files of this run.</summary>
        public async Task<bool> FinishInstallation()
        {
            var setup = RuntimeConfiguration.GetSetupConfiguration();
            var options = RuntimeConfiguration.GetInstallationOptions();
            // A new installation is numbered after all that the file records; a run started with
            // parameters may not have read them yet.
            if (RuntimeConfiguration.GetInstallationInformation() == null)
                await RuntimeConfiguration.LoadInstallations();
            record = RuntimeConfiguration.GetInstallationInformation() ?? new InstallationInformation
            {
                InstanceNumber = (RuntimeConfiguration.GetInstallations().Select(x => int.TryParse(x.InstanceNumber, out var number) ? number : 0).DefaultIfEmpty().Max() + 1).ToString(),
            };
            record.Version = setup.Version;
            record.InstallationspathAsString = MainPath;
            record.Localization = setup.LanguageSettings.Kuerzel;
            record.IsServerInstallation = options.IsServerInstallation;
            record.IsWorkplaceInstallation = options.IsWorkplaceInstallation;
            record.SetupFile = Path.Combine(MainPath, "Setup", "Setup.xml");
            foreach (var package in RuntimeConfiguration.GetAllPackagesToInstall())
            {
                var info = record.Packages.FirstOrDefault(x => x.Id == package.Type);
                if (info == null)
                {
                    info = new PackageInfo { Id = package.Type };
                    record.Packages.Add(info);
                }

                info.IsInstalled = true;
                info.IsVisible = true;
                info.VersionString = package.Version(setup.Version).ToString();
                info.InternVersionString = package.InternVersionText;
                info.Files = copiedFiles.TryGetValue(package.Type, out var files) ? files : new List<string>();
            }

            if (options.ShouldCreateDesktopIcons || options.ShouldCreateProgramIcons || options.ShouldRegisterAsProgramsComServer)
                NotRebuilt("Das Anlegen von Verknüpfungen und die Registrierung als Com-Server");
            return true;
        }

        /// <summary>Writes the record into the installations file, where updates and the uninstaller find it; a rollback restores the file.</summary>
        public Task<bool> CreateUninstall()
        {
            if (record == null)
                return Task.FromResult(false);

            // A copy even with /nobackup: a rollback takes this record back and keeps the other installations.
            BackupManager.SaveBeforeChange(RuntimeConfiguration.InstallationsFile, true);
            RuntimeConfiguration.SaveInstallation(record);
            UserProtocollLogger.LogProtocoll(() => Uebersetzung.TT("Deinstallationsinformationen geschrieben"), true);
            return Task.FromResult(true);
        }

        /// <summary>Copies the setup without its packages into Setup below the installation path.</summary>
        public Task CopySetupToTarget()
        {
            return Task.Run(() => FileTask.CopyDirectory(SetupDirectory, Path.Combine(MainPath, "Setup"), file => BackupManager.SaveBeforeChange(file, KeepBackup), "Packages"));
        }

        public Task CopyPartnerData()
        {
            return Task.Run(() => FileTask.CopyDirectory(Path.Combine(SetupDirectory, "Partner"), Path.Combine(MainPath, "Partner"), file => BackupManager.SaveBeforeChange(file, KeepBackup)));
        }
    }
}
