/*
 * Drives the installation page. StartInstallation runs the installation steps in a fixed order
 * through the installation, backup, legacy and external-program managers. RefreshActualProgress
 * polls the installation manager for progress until it reports completion or the run is canceled.
 * Cancellation is shared state in the runtime configuration: the cancel command, a declined
 * restore point and a failed product install all set it. StartInstallation checks it between steps
 * through InstallationWasCanceled and returns false on the first hit. RevertInstallation restores
 * the earlier state, and the page switches between a slideshow loaded from the installation
 * database and a log of translatable protocol entries.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Logging.Attributes;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.Translation;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Models.Installation;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.XML;
using IxveNor.Setup.Translation;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Wpf.Models;
using IxveNor.Translation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    /// <summary>
    /// Page view model whose bound state (progress, cancel availability, slideshow and log
    /// visibility) is updated by calling OnPropertyChanged by hand after each change, because these
    /// auto-properties do not raise it themselves.
    /// </summary>
    public class InstallationProcessViewModel : BaseViewModel
    {
        [DI] private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        [DI] private ILogger Logger { get; set; }
        [DI] private IInstallationLiteDbManager InstallationLiteDbManager { get; }
        [DI] private IInstallationManager InstallationManager { get; }
        [DI] private IFileSystemManager FileSystemManager { get; }
        [DI] private IBackupManager BackupManager { get; }
        [DI] private IMessageBoxManager MessageBoxManager { get; }
        
        [DI] private ILegacyManager LegacyManager { get; }
        [DI] private IRuntimeInformations RuntimeInformations { get; }
        [DI] private IExternProgramsManager ExternProgramsManager { get; }

        [DI]
        private IAppManager AppManager { get; }

        /// <summary>
        /// Milliseconds that RefreshActualProgress waits between polls; with the default of 1000,
        /// progress is read about once per second.
        /// </summary>
        public int RefreshDelay { get; set; } = 1000;

        /// <summary>
        /// Decoded slideshow images keyed by their element. InitSlideshow fills it, and
        /// OnLanguageChanged clears it before each reload because adding an element that is already
        /// present would throw.
        /// </summary>
        public Dictionary<SlideShowElement, Image> SlideShowElements = new Dictionary<SlideShowElement, Image>();
        public bool ShowSlideShow { get; set; } = true;

        /// <summary>
        /// Entries are added as functions that return the text, not as fixed strings. Both the user
        /// protocol logger (wired in the constructor) and StartInstallation add to it, and
        /// OnLanguageChanged calls ReTranslate on it.
        /// </summary>
        public TranslatableTextCollection Log { get; } = new TranslatableTextCollection();

        /// <summary>
        /// Bound availability of the cancel action. It is set false when the NoBackup start
        /// parameter is given, after any cancellation, and whenever InstallationWasCanceled sees
        /// one.
        /// </summary>
        public bool CanCancelProcess { get; set; } = true;

        public InstallationProcessViewModel(
            IAppManager appManager,
            ILogger logger,
            IUserProtocollLogger userProtocollLogger,
            ISetupRuntimeConfiguration configuration,
            IInstallationLiteDbManager installationLiteDbManager,
            IInstallationManager installationManager,
            IFileSystemManager fileSystemManager,
            IBackupManager backupManager,
            IMessageBoxManager messageBoxManager,
            ILegacyManager legacyManager,
            IRuntimeInformations runtimeInformations,
            IExternProgramsManager externProgramsManager)
        {
            RuntimeInformations = runtimeInformations;
            RuntimeConfiguration = configuration;
            Logger = logger;
            InstallationLiteDbManager = installationLiteDbManager;
            InstallationManager = installationManager;
            FileSystemManager = fileSystemManager;
            BackupManager = backupManager;
            MessageBoxManager = messageBoxManager;
            LegacyManager = legacyManager;
            ExternProgramsManager = externProgramsManager;
            AppManager = appManager;
            // Routes the user protocol logger's entries into Log, so they appear in the
            // installation history shown on this page.
            userProtocollLogger.SetAddProtocoll(Log.Add);

            // With the NoBackup start parameter, StartInstallation skips its backup step and
            // cancelling is disabled from the start; GetFileIsBlockedAction likewise offers no
            // cancel option in this mode.
            if (configuration.GetStartparameter().NoBackup)
            {
                CanCancelProcess = false;
                OnPropertyChanged(nameof(CanCancelProcess));
            }

            // Asks for confirmation first. Only an explicit No keeps the installation running; any
            // other result marks it canceled by the user (true). The running StartInstallation
            // then stops at its next InstallationWasCanceled check, and RefreshActualProgress
            // leaves its loop.
            CancelProcess = new RelayCommand(async o =>
            {
                Logger.LogDebug("Der Benutzer möchte die Installation abbrechen.");
                if (await MessageBoxManager.Show(Uebersetzung.TT("Soll die Installation wirklich abgebrochen werden?"), Uebersetzung.TT("Abbrechen?"), MessageBoxButton.YesNo, button: MessageBoxResult.Yes, image: MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    Logger.LogDebug("Der Benutzer hat die Installation nicht abgebrochen.");
                    return;
                }
                
                Logger.LogDebug("Der Benutzer hat die Installation abgebrochen.");

                configuration.SetInstallationWasCanceled(true);
                CanCancelProcess = false;
                OnPropertyChanged(nameof(CanCancelProcess));

            });
        }

        /// <summary>
        /// Polls every RefreshDelay ms until InstallationWasCanceled or IsInstallationDone returns
        /// true; StartInstallation triggers the latter through SetInstallationDone at its very end.
        /// The change notification is raised on every pass, even when the value is unchanged. The
        /// result is true in both cases, so it does not tell completion from cancellation.
        /// </summary>
        public async Task<bool> RefreshActualProgress()
        {
            while (!InstallationWasCanceled() && !InstallationManager.IsInstallationDone())
            {
                var actualProgress = await InstallationManager.GetActualProgress();
                if (actualProgress != ProgressValue)
                {
                    ProgressValue = actualProgress;
                    Logger.LogDebug("Setze Installationsfortschritt auf: {current}/{max}", ProgressValue, MaxProgressValue);
                }
                
                OnPropertyChanged(nameof(ProgressValue));

                await Task.Delay(RefreshDelay);
            }

            return true;
        }

        /// <summary>
        /// Reads the shared cancel flag from the runtime configuration. A true result also disables
        /// the cancel action, so each caller keeps the button state in line with the flag.
        /// </summary>
        public bool InstallationWasCanceled()
        {
            var result = RuntimeConfiguration.InstallationWasCanceled();

            if (result)
            {
                CanCancelProcess = false;
                OnPropertyChanged(nameof(CanCancelProcess));
            }

            return result;
        }

        /// <summary>
        /// Runs the whole installation and returns true only when it reaches the end; false means
        /// it stopped on cancellation, which is checked between the steps. Steps that report
        /// failure (external programs, independent products, obsolete files, finishing, uninstall
        /// data, legacy removal, skipped files) are only logged and the run continues. A failed
        /// InstallProducts cancels the run instead.
        /// </summary>
        public async Task<bool> StartInstallation()
        {
            // Prevents closing the application during the run; only the successful path at the end
            // sets this back to true.
            AppManager.CanCloseApp(false);

            // Local helper that shadows the Log property inside this method, which is why it
            // reaches the collection through this.Log.
            void Log(Func<string> text)
            {
                this.Log.Add(text);
            }

            Log(() => IxveNor.Setup.Translation.Uebersetzung.TT("Beginne Installation"));

            Logger.LogInformation("Beginne Installation");

            // May choose the installation from the start parameters; the result only decides
            // whether that choice is logged.
            if (await InstallationManager.SelectInstallationViaStartparameter())
            {
                Logger.LogInformation("Installation über Startparameter ausgewählt");
            }

            var externProducts = RuntimeConfiguration.GetSelectedExternProducts();

            var config = RuntimeConfiguration.GetSetupConfiguration();

            var installOptions = RuntimeConfiguration.GetInstallationOptions();
            // Main installation path, taken from the option marked IsMainPath. It is the base for
            // the log directory and for the legacy removal below.
            var installPath = new ComparablePath(installOptions.InstallationsPath.FirstOrDefault(x => x.IsMainPath).Path);

            // Set before any installation step, so the maximum is known while progress is being
            // reported.
            MaxProgressValue = await InstallationManager.CalculateMaxProgress();
            OnPropertyChanged(nameof(MaxProgressValue));

            if (RuntimeConfiguration.GetInstallationOptions().CreateSystemRestorePoint)
            {
                Log(() => IxveNor.Setup.Translation.Uebersetzung.TT("Erstelle Systemwiederherstellungspunkt"));

                Logger.LogInformation("Erstelle Systemwiederherstellungspunkt");
                // The description combines the branding company name with the current time. A
                // non-empty returned string is treated as the error text, and null or empty means
                // success.
                var restorePointResult = await ExternProgramsManager.CreateRestorePoint($"{IxveNor.Setup.Translation.Branding.CompanyName} Setup {DateTime.Now}");

                if (!string.IsNullOrEmpty(restorePointResult))
                {
                    var message = new List<string>();

                    message.Add(Uebersetzung.TT("Folgender Fehler ist beim Erstellen des Systemwiederherstellungspunktes aufgetreten: \n"));
                    message.Add(restorePointResult);
                    message.Add(Uebersetzung.TT("\nWollen Sie ohne Systemwiederherstellungspunkt mit dem Setup fortfahren?"));

                    if (await MessageBoxManager.ShowMultiLineMessage(message, Uebersetzung.TT("Warnung"), MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.No)
                    {
                        // Declining to continue without a restore point cancels the installation,
                        // not by the user (false), so it stops at its next InstallationWasCanceled
                        // check and the cancel button is disabled.
                        RuntimeConfiguration.SetInstallationWasCanceled(false);
                        CanCancelProcess = false;
                        OnPropertyChanged(nameof(CanCancelProcess));
                    }
                }
            }

            // Encrypts the database settings only when they name a database and that name matches
            // one of the selected external products; with no name configured, the step is skipped.
            if (!string.IsNullOrEmpty(config.DatabaseSettings?.Name) && externProducts.Any(x => x.Name == config.DatabaseSettings.Name))
            {
                await InstallationManager.EncryptDatabaseSettings();
            }

          

            // Only an InstallerLogger can move its file. The log goes to the Setup/Protokoll
            // subdirectory of the main installation path.
            if (Logger is InstallerLogger installerLogger)
            {
                var targetPath = installPath.Combine("Setup", "Protokoll");
                
                Logger.LogInformation("Verschiebe Logdatei nach: {logTargetPath}", targetPath);
                await installerLogger.ChangeLoggerTargetDirectory(FileSystemManager, targetPath);
            }

            // First cancel check. A restore point declined above takes effect here, after the
            // encryption and the log move have already run.
            if (InstallationWasCanceled())
            {
                return false;
            }

            await InstallationManager.WriteSetupLand();

            // NoBackup start parameter: it skips the backup step below and removes the cancel
            // choice from the locked-file dialogs.
            var deactivateBackUprocess = RuntimeConfiguration.GetStartparameter().NoBackup;

            if (!deactivateBackUprocess)
            {
                Log(() => IxveNor.Setup.Translation.Uebersetzung.TT("Erstelle Sicherung"));

                Logger.LogInformation("Erstelle Sicherung");

                if (InstallationWasCanceled())
                {
                    return false;
                }

                // This backup step covers the registry through the installation manager.
                // BackupManager is used later for deleting skipped items and in
                // RevertInstallation.
                await InstallationManager.BackupRegistry();

                Log(() => IxveNor.Setup.Translation.Uebersetzung.TT("Sicherung erfolgreich erstellt"));
                Logger.LogInformation("Sicherung erfolgreich erstellt");
            }

            if (InstallationWasCanceled())
            {
                return false;
            }

            // A failed external program install is logged only, and the installation goes on.
            if (!await InstallationManager.InstallExternPrograms())
            {
                Logger.LogError("Fehler bei der Installation eines externen Programmes");
            }

            if (InstallationWasCanceled())
            {
                return false;
            }

            // Callback handed to InstallProducts, which can call it for a locked file; it maps the
            // user's dialog choice to an action. Without a known process name, only retry (or
            // cancel) is offered; with one, Yes asks to end the process. In NoBackup mode the
            // cancel button is left out. For example, a locked file with a process name then shows
            // Yes/No and can only give KillProcess or Retry.
            async Task<FileIsBlockedResult> GetFileIsBlockedAction(IComparablePath filePath, BlockingProcess blockingProcess)
            { 
                MessageBoxResult result;

                // A null blockingProcess is handled like one without a name, so the dialogs chosen
                // here never offer to end a process.
                if(string.IsNullOrEmpty(blockingProcess?.ProcessName))
                {
                    if (deactivateBackUprocess)
                    {
                        result = await MessageBoxManager.Show((Uebersetzung.FormatTT("Die Datei {0} ist gesperrt. Bitte geben Sie die Datei frei, da keine Sicherung der Dateien angelegt werden sollte ist ein Abbruch der Installation nicht möglich.", filePath)), Uebersetzung.TT("Datei gesperrt"), MessageBoxButton.OK, button: MessageBoxResult.Cancel, image: MessageBoxImage.Error);
                    }
                    else
                    {
                        result = await MessageBoxManager.Show(Uebersetzung.FormatTT("Die Datei {0} ist gesperrt. Bitte geben Sie die Datei frei oder brechen die Installation ab.", filePath), Uebersetzung.TT("Datei gesperrt"), MessageBoxButton.OKCancel, button: MessageBoxResult.Cancel, image: MessageBoxImage.Error);
                    }
                }
                else
                {
                    if (deactivateBackUprocess)
                    {
                        result = await MessageBoxManager.Show(Uebersetzung.FormatTT("Die Datei '{0}' ist durch den Prozess '{1}' gesperrt.", filePath, blockingProcess.ProcessName) + "\r\n" + Uebersetzung.TT("Welche Aktion soll ausgeführt werden?") + "\r\n\r\n" +
                                                              (Uebersetzung.TT("(Ja) Es wird versucht den blockierenden Prozess zu beenden")) + "\r\n" +
                                                              (Uebersetzung.TT("(Nein) Prüft die Datei erneut")) + "\r\n\r\n" +
                                                                Uebersetzung.TT("Da keine Sicherung der Dateien angelegt werden sollte, ist ein Abbruch nicht möglich.") + "\r\n"
                                                            , Uebersetzung.TT("Datei gesperrt"), MessageBoxButton.YesNo, button: MessageBoxResult.Cancel, image: MessageBoxImage.Error, minWidth: 250);
                    }
                    else
                    {
                        result = await MessageBoxManager.Show(Uebersetzung.FormatTT("Die Datei '{0}' ist durch den Prozess '{1}' gesperrt.", filePath, blockingProcess.ProcessName) + "\r\n" + Uebersetzung.TT("Welche Aktion soll ausgeführt werden?") + "\r\n\r\n" +
                                                              (Uebersetzung.TT("(Ja) Es wird versucht den blockierenden Prozess zu beenden")) + "\r\n" +
                                                              (Uebersetzung.TT("(Nein) Prüft die Datei erneut")) + "\r\n" +
                                                              (Uebersetzung.TT("(Abbrechen) Bricht die Installation ab")) + "\r\n"
                                                            , Uebersetzung.TT("Datei gesperrt"), MessageBoxButton.YesNoCancel, button: MessageBoxResult.Cancel, image: MessageBoxImage.Error, minWidth: 250);
                    }
                }

                // OK and No both mean retry, Yes means end the blocking process, and any other
                // result, such as Cancel, cancels the setup.
                switch (result)
                {
                    case MessageBoxResult.OK:
                        return FileIsBlockedResult.Retry;
                    case MessageBoxResult.Yes:
                        return FileIsBlockedResult.KillProcess;
                    case MessageBoxResult.No:
                        return FileIsBlockedResult.Retry;
                    default:
                        return FileIsBlockedResult.CancelSetup;
                }
            }

            if (InstallationWasCanceled())
            {
                return false;
            }

            Log(() => IxveNor.Setup.Translation.Uebersetzung.TT("Führe benötigte Funktionen vor Installationsbeginn aus"));
            // Copies the branding file, then runs the configured functions marked for
            // installation, Before and AtStart; the later pass after InstallProducts takes those
            // marked After.
            await InstallationManager.CopyBrandingFile();
            await InstallationManager.ExecuteFunctions(x => x.ExecuteAtInstallation && x.Before && x.AtStart);

            // Installs the products and passes GetFileIsBlockedAction so locked files can be
            // resolved through the user.
            if (!await InstallationManager.InstallProducts(GetFileIsBlockedAction))
            {
                // Like the restore point branch, this cancels the installation, not by the
                // user (false), and it then returns false directly.
                RuntimeConfiguration.SetInstallationWasCanceled(false);
                CanCancelProcess = false;
                OnPropertyChanged(nameof(CanCancelProcess));
                return false;
            }

            Log(() => IxveNor.Setup.Translation.Uebersetzung.TT("Führe Funktionen vor dem Installationsende aus"));
            await InstallationManager.ExecuteFunctions(x => x.ExecuteAtInstallation && x.After);

            if (InstallationWasCanceled())
            {
                return false;
            }

            if (!await InstallationManager.FinishIndependentProductInstallation())
            {
                Logger.LogError("Fehler bei der Beendigung einer selbständigen Produktinstallation");
            }

            
            if (InstallationWasCanceled())
            {
                return false;
            }

            
            if (!await InstallationManager.RemoveObsoleteOldFiles())
            {
                Logger.LogError("Fehler beim entfernen nicht mehr benötigter Dateien");
            }

            if (InstallationWasCanceled())
            {
                return false;
            }

            if (!await InstallationManager.FinishInstallation())
            {
                Logger.LogError("Fehler bei der Beendigung der Installation");
            }
            
            if (InstallationWasCanceled())
            {
                return false;
            }

            if (!await InstallationManager.CreateUninstall())
            {
                Logger.LogError("Fehler beim Erstellen der Deinstallationsinformationen");
            }
            if (InstallationWasCanceled())
            {
                return false;
            }

            // With no installation information, or with one that is not a single-instance setup,
            // the setup program and partner data are copied to the target. A single-instance setup
            // skips both.
            var selectedInstallation = RuntimeConfiguration.GetInstallationInformation();

            if (selectedInstallation == null || !selectedInstallation.IsSingleInstanceSetup)
            {
                await InstallationManager.CopySetupToTarget();
                await InstallationManager.CopyPartnerData();
            }

            if (InstallationWasCanceled())
            {
                return false;
            }

            // Old Cobra installations are removed only for an installation flagged both
            // IsLegacyInstallation and IsLegacyCobra; a failure is logged and does not stop the
            // run.
            if (selectedInstallation != null && selectedInstallation.IsLegacyInstallation && selectedInstallation.IsLegacyCobra && !await LegacyManager.RemoveOldCobraInstallation(installPath))
            {
                Logger.LogError("Fehler beim Entfernen von veralteten Installationen");
            }
            
            if (InstallationWasCanceled())
            {
                return false;
            }

            Log(() => IxveNor.Setup.Translation.Uebersetzung.TT("Beende die Installation"));

            // Removal of skipped files and directories through the backup manager; a failure is
            // only logged.
            if (!await BackupManager.TryDeleteSkippedFilesAndDirectories())
            {
                Logger.LogError("Fehler beim Versuch übersprungene Dateien zu entfernen");
            }


            if (InstallationWasCanceled())
            {
                return false;
            }


            // Marks completion, which also ends the polling loop in RefreshActualProgress.
            InstallationManager.SetInstallationDone();

            AppManager.CanCloseApp(true);

            Log(() => IxveNor.Setup.Translation.Uebersetzung.TT("Installation abgeschlossen"));
            Logger.LogInformation("Installation abgeschlossen");
            return true;
        }

        public bool ShowLog { get; set; } = false;

        /// <summary>
        /// Label for the toggle button. While the slideshow is hidden (log visible), it offers to
        /// hide the installation history; otherwise it offers to show it.
        /// </summary>
        public string ToogleContent
        {
            get
            {
                if (!ShowSlideShow)
                {
                    return Uebersetzung.TT("Installationsverlauf ausblenden");
                }
                else
                {
                    return Uebersetzung.TT("Installationsverlauf anzeigen");
                }

            }
        }

        public double MaxProgressValue { get; set; }

        public double ProgressValue { get; set; } = 0;
        public ICommand CancelProcess { get; set; }

        /// <summary>
        /// Flips slideshow and log visibility together. They start as true and false, so as long as
        /// only this method changes them, exactly one is visible. ToogleContent is notified too, so
        /// the label follows.
        /// </summary>
        public void ToggleContent()
        {
            ShowSlideShow = !ShowSlideShow;
            ShowLog = !ShowLog;
            OnPropertyChanged(nameof(ShowSlideShow));
            OnPropertyChanged(nameof(ShowLog));
            OnPropertyChanged(nameof(ToogleContent));


            Logger.LogDebug("Benutzer schaltet Installationsansicht um: Slideshow -> {ShowSlideShow} - Log -> {ShowLog}", ShowSlideShow, ShowLog);
        }

        /// <summary>
        /// Loads slideshow elements for the current UI culture and the configured language code,
        /// decoding each Base64 image into a BitmapImage. An element that fails to decode, or that
        /// is already in the dictionary, is logged and skipped without stopping the others.
        /// Elements with a non-blank link get the hand cursor. Task.Yield only makes the method
        /// asynchronous, and it always returns true.
        /// </summary>
        public async Task<bool> InitSlideshow()
        {
            Logger.LogDebug("Initialisiere Slideshow");

            foreach (var element in InstallationLiteDbManager.GetSlideShowElements(new CultureInfo(RuntimeInformations.GetLocalizationName()), RuntimeConfiguration.GetSetupConfiguration().LanguageSettings.Kuerzel))
            {
                try
                {
                    var b = Convert.FromBase64String(element.Base64String);
                    var bi = new BitmapImage();
                    bi.BeginInit();
                    bi.StreamSource = new MemoryStream(b);
                    bi.EndInit();

                    var img = new Image
                    {
                        Source = bi,
                        Cursor = string.IsNullOrWhiteSpace(element.Link) ? Cursors.Arrow : Cursors.Hand
                    };
                    SlideShowElements.Add(element, img);
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Fehler beim hinzufügen eines Bildes in die Slideshow");
                }
            }

            await Task.Yield();
            
            return true;
        }

        /// <summary>
        /// Adds two history entries, then restores the state recorded before installation through
        /// the backup manager; it always returns true.
        /// </summary>
        public async Task<bool> RevertInstallation()
        {
            Log.Add(() => IxveNor.Setup.Translation.Uebersetzung.TT("Die Installation wurde abgebrochen."));
            Log.Add(() => IxveNor.Setup.Translation.Uebersetzung.TT("Stelle Ursprungszustand wieder her."));
            await BackupManager.RestoreStateBeforeInstallation();

            return true;
        }

        /// <summary>
        /// On a language switch, history entries are retranslated and the slideshow is reloaded for
        /// the new language. The dictionary is cleared first because InitSlideshow only adds, and a
        /// duplicate key would be rejected. As async void, the reload is not awaited by the caller.
        /// </summary>
        public override async void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            Log.ReTranslate();
           
            SlideShowElements.Clear();
            await InitSlideshow();
        }

    }
}
