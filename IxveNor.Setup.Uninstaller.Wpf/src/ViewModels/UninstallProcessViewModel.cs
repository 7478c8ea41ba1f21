/*
 * Drives the uninstall progress screen. StartUninstallation runs the removal steps in a fixed
 * order while RefreshActualProgress polls the uninstallation manager and pushes the value to the
 * bound progress properties. The two methods are linked only through the UninstallationCanceled
 * flag and the manager's done state, and polling stops as soon as either is set. The cancel
 * command asks for confirmation, sets the flag, records the cancel in the runtime configuration
 * and then disables itself. Messages for the user collect in Log, which the protocol logger writes
 * into as well.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Uninstall;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Translation;
using IxveNor.Setup.Uninstaller.Wpf.Models;
using IxveNor.Uninstaller.Wpf.Manager;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace IxveNor.Setup.Uninstaller.Wpf.ViewModels
{
    public class UninstallProcessViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for CurrentProgressValue, whose setter raises the change notification.
        /// </summary>
        private double _currentProgressValue;

        /// <summary>
        /// Milliseconds between polls in RefreshActualProgress, handed to Task.Delay; at 1000 the
        /// bar updates about once per second.
        /// </summary>
        public int RefreshDelay { get; set; } = 1000;

        /// <summary>
        /// Plain auto property with no notification of its own, so the cancel command raises
        /// OnPropertyChanged itself after setting it to false.
        /// </summary>
        public bool CanCancelProcess { get; set; } = true;

        private IUninstallRuntimeConfiguration RuntimeConfiguration { get; }

        /// <summary>
        /// Entries are added as functions that return translated text rather than as fixed strings.
        /// </summary>
        public TranslatableTextCollection Log { get; } = new TranslatableTextCollection();

        private IMessageBoxManager MessageBoxManager { get; }
        private IUninstallationManager UninstallationManager { get; }
        private IBackupManager BackupManager { get; }
        private IFileSystemManager FileSystemManager { get; }
        private ILogger Logger { get; }
        private IAppManager AppManager { get; }

        public UninstallProcessViewModel(ILogger logger,
            IUserProtocollLogger userProtocollLogger,
            IUninstallRuntimeConfiguration uninstallRuntimeConfiguration,
            IMessageBoxManager messageBoxManager,
            IUninstallationManager uninstallationManager,
            IBackupManager backupManager,
            IFileSystemManager fileSystemManager,
            IAppManager appManager)
        {
            RuntimeConfiguration = uninstallRuntimeConfiguration;
            MessageBoxManager = messageBoxManager;
            UninstallationManager = uninstallationManager;
            BackupManager = backupManager;
            Logger = logger;
            FileSystemManager = fileSystemManager;
            AppManager = appManager;

            // Routes the protocol logger's entries into the same Log list, so both sources appear
            // together in order of arrival.
            userProtocollLogger.SetAddProtocoll(Log.Add);

            CancelUninstallCommand = new RelayCommand(async o =>
            {
                Logger.LogInformation("Der Benutzer möchte die Deinstallation abbrechen.");
                // Only an explicit No keeps the uninstallation running; any other result goes on
                // to cancel.
                if (await MessageBoxManager.Show(
                    Uebersetzung.TT("Soll die Deinstallation wirklich abgebrochen werden?"),
                    Uebersetzung.TT("Abbrechen?"),
                    button: MessageBoxButton.YesNo,
                    icon: MessageBoxImage.Question,
                    defaultResult: MessageBoxResult.Yes
                    ) == MessageBoxResult.No)
                {
                    Logger.LogInformation("Die Deinstallation wurde nicht durch den Benutzer abgebrochen.");
                    return;
                }

                // The polling loop in RefreshActualProgress checks this flag before each poll and
                // ends once it is set.
                UninstallationCanceled = true;
                Log.Add(() => Uebersetzung.TT("Die Deinstallation wurde durch den Benutzer abgebrochen."));
                Logger.LogInformation("Die Deinstallation wurde durch den Benutzer abgebrochen.");
                // Records the cancel in the shared runtime configuration as well as in the local
                // flag.
                uninstallRuntimeConfiguration.SetUninstallationWasCanceledByUser();
                CanCancelProcess = false;
                OnPropertyChanged(nameof(CanCancelProcess));
            });
        }

        public ICommand CancelUninstallCommand { get; }
        private bool UninstallationCanceled { get; set; }

        /// <summary>
        /// Polls until the uninstall is cancelled or the manager reports it done. Both conditions
        /// are checked before each poll, so with a RefreshDelay of 1000 and completion after 3.5 s
        /// there are about four polls. The result is always true.
        /// </summary>
        public async Task<bool> RefreshActualProgress()
        {
            while (UninstallationCanceled == false && UninstallationManager.IsUninstallationDone() == false)
            {
                CurrentProgressValue = await UninstallationManager.GetActualProgress();
                // The setter has already raised this notification, so this is a second one.
                OnPropertyChanged(nameof(CurrentProgressValue));
                Logger.LogDebug("Setze Deinstallationsfortschritt auf {current}/{max}", CurrentProgressValue, MaxProgressValue);
                await Task.Delay(RefreshDelay);
            }

            return true;
        }

        /// <summary>
        /// Upper bound of the progress bar. It stays 0 until StartUninstallation computes it, and
        /// because it is an auto property the change is announced by hand.
        /// </summary>
        public double MaxProgressValue { get; set; } = 0;

        public double CurrentProgressValue
        {
            get => _currentProgressValue;
            set
            {
                _currentProgressValue = value;
                OnPropertyChanged(nameof(CurrentProgressValue));
            }
        }

        public bool UninstallationWasCanceled()
        {
            return UninstallationCanceled;
        }

        public void SetUninstallationCanceled()
        {
            UninstallationCanceled = true;
        }

        /// <summary>
        /// Closing the app is blocked for the whole run and allowed again at the end. Failures from
        /// FinishUninstallation and the skipped-file cleanup are only logged, and the method always
        /// returns true. SetUninstallationDone near the end is what lets RefreshActualProgress
        /// leave its loop when no cancel happened.
        /// </summary>
        public async Task<bool> StartUninstallation()
        {
            AppManager.CanCloseApp(false);

            Logger.LogInformation("Starte Deinstallation");
            MaxProgressValue = await UninstallationManager.CalculateMaxProgress();
            OnPropertyChanged(nameof(MaxProgressValue));

            // Only an UninstallLogger gets its log file moved, into a Setup/Protokoll folder under
            // the installation path; any other logger keeps its target.
            if (Logger is UninstallLogger uninstallLogger)
            {
                var installationInformation = RuntimeConfiguration.GetInstallationInformation();
                var loggingTargetPath = installationInformation.Installationspath.Combine("Setup", "Protokoll");
                Logger.LogInformation("Setze Verzeichnis für die Log-Datei auf {loggingTargetPath}", loggingTargetPath);
                await uninstallLogger.ChangeLoggerTargetDirectory(FileSystemManager, loggingTargetPath);
            }

            // Callback that UninstallProducts invokes for a locked file. Without a process name
            // the user only gets OK/Cancel; with one, Yes/No/Cancel also offers to kill the
            // blocking process.
            Func<IComparablePath, string, Task<FileIsBlockedResult>> getFileIsBlockedAction = async (filePath, blockingProcessName) =>
                {
                    MessageBoxResult result;

                    if (string.IsNullOrEmpty(blockingProcessName))
                    {
                        result = await MessageBoxManager.Show(
                            Uebersetzung.FormatTT("Die Datei {0} ist gesperrt. Bitte geben Sie die Datei frei oder brechen die Deinstallation ab.", filePath),
                            Uebersetzung.TT("Datei gesperrt"),
                            button: MessageBoxButton.OKCancel,
                            icon: MessageBoxImage.Error,
                            defaultResult: MessageBoxResult.Cancel
                        );
                    }
                    else
                    {
                        result = await MessageBoxManager.Show(
                            Uebersetzung.FormatTT("Die Datei '{0}' ist durch den Prozess '{1}' gesperrt.", filePath, blockingProcessName) + "\r\n" +
                            Uebersetzung.TT("Welche Aktion soll ausgeführt werden?") + "\r\n\r\n" +
                            Uebersetzung.TT("(Ja) Es wird versucht den blockierenden Prozess zu beenden") + "\r\n" +
                            Uebersetzung.TT("(Nein) Prüft die Datei erneut") + "\r\n" +
                            Uebersetzung.TT("(Abbrechen) Bricht die Deinstallation ab") + "\r\n",
                            Uebersetzung.TT("Datei gesperrt"),
                            button: MessageBoxButton.YesNoCancel,
                            icon: MessageBoxImage.Error,
                            defaultResult: MessageBoxResult.Cancel
                        );
                    }

                    // OK and No both mean retry and Yes means kill the process. Cancel, or any
                    // other result such as a closed dialog, cancels the setup.
                    return result switch
                    {
                        MessageBoxResult.OK => FileIsBlockedResult.Retry,
                        MessageBoxResult.Yes => FileIsBlockedResult.KillProcess,
                        MessageBoxResult.No => FileIsBlockedResult.Retry,
                        _ => FileIsBlockedResult.CancelSetup,
                    };
                };

            Log.Add(() => Uebersetzung.TT("Führe benötigte Funktionen vor Deinstallationsbeginn aus"));
            // A function runs only if all three flags are set: it is meant for uninstallation,
            // runs before the removal, and runs at the start.
            await UninstallationManager.ExecuteFunctions(x => x.ExecuteAtUninstallation && x.Before && x.AtStart);

            // A removal that stops, such as on Abbrechen at a locked file, counts as cancelled.
            if (await UninstallationManager.UninstallProducts(getFileIsBlockedAction) == false)
            {
                SetUninstallationCanceled();
            }

            // Finishing and the skipped-file cleanup run even after a cancel or a failed removal.
            if (await UninstallationManager.FinishUninstallation() == false)
            {
                Logger.LogError("Fehler beim Abschluss der Deinstallation");
            }

            if (await BackupManager.TryDeleteSkippedFilesAndDirectories() == false)
            {
                Logger.LogError("Fehler beim entfernen übersprungener Dateien");
            }

            UninstallationManager.SetUninstallationDone();
            Logger.LogInformation("Deinstallation abgeschlossen");

            AppManager.CanCloseApp(true);
            return true;
        }
    }
}
