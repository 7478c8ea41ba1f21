/*
 * Builds the setup-type choice page shown when updating an existing installation. Three types are
 * offered, and each command writes the server and workplace flags onto the installation options
 * from the runtime configuration, logs them, and navigates to the program selector. The title
 * shows the version of the installation being updated, and GoBackCommand returns to the start
 * page.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Models.Extensions;
using IxveNor.Setup.Translation;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Wpf.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class SetupTypeUpdateViewModel : BaseViewModel
    {
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }

        /// <summary>
        /// Read on every get, so it reflects whatever installation information the configuration
        /// holds at that moment.
        /// </summary>
        public string Title => Uebersetzung.FormatTT("Aktualisierung bestehender Installation (Version {0})",
            RuntimeConfiguration.GetInstallationInformation().Version.ToShortString());

        public SetupTypeUpdateViewModel(ISetupRuntimeConfiguration setupRuntimeConfiguration, IAppManager appManager, ILogger logger)
        {
            RuntimeConfiguration = setupRuntimeConfiguration;

            // Returns to the start page without touching the installation options.
            GoBackCommand = new RelayCommand(o => appManager.NavigateTo<StartPageViewModel>());

            // Fetched once here and captured by all three commands, which each set both flags so
            // no earlier choice lingers.
            IInstallationOptions installationOptions = RuntimeConfiguration.GetInstallationOptions();
            AvailableSetupTypes = new ObservableCollection<SetupType>
            {
                new ()
                {
                    // Server plus workplace sets both flags true.
                    Name = Uebersetzung.TT("Server + Arbeitsplatz"),
                    Description = Uebersetzung.TT("Installiert den IxveNor Server und die Anwendungen."),
                    AdditionalDescription = Uebersetzung.TT("Sie aktualisieren eine Server-/Einzelplatzinstallation. Bitte wählen Sie eine Installationsart aus."),
                    Icon = "/IxveNor.Setup.Controls;component/Resources/Images/computer-solid.svg",
                    SelectSetupTypeCommand = new RelayCommand(o =>
                    {
                        // Both flags are written before navigating, so the next page is opened
                        // only after the choice is recorded.
                        installationOptions.IsServerInstallation = true;
                        installationOptions.IsWorkplaceInstallation = true;
                        // Logs the values just stored, read back from the options object.
                        logger.LogDebug($"Auswahl von \"Server + Arbeitsplatz\"; IsServerInstallation={installationOptions.IsServerInstallation}, IsWorkplaceInstallation={installationOptions.IsWorkplaceInstallation}");
                        appManager.NavigateTo<ProgramSelectorViewModel>();
                    }),
                },
                new ()
                {
                    Name = Uebersetzung.TT("Server"),
                    Description = Uebersetzung.TT("Installiert den IxveNor Server und die Verzeichnisse."),
                    Icon = "/IxveNor.Setup.Controls;component/Resources/Images/server-solid.svg",
                    SelectSetupTypeCommand = new RelayCommand(o =>
                    {
                        // Server only: workplace flag cleared, server flag set.
                        installationOptions.IsServerInstallation = true;
                        installationOptions.IsWorkplaceInstallation = false;
                        logger.LogDebug($"Auswahl von \"Server\"; IsServerInstallation={installationOptions.IsServerInstallation}, IsWorkplaceInstallation={installationOptions.IsWorkplaceInstallation}");
                        appManager.NavigateTo<ProgramSelectorViewModel>();
                    })
                },
                new ()
                {
                    Name = Uebersetzung.TT("Arbeitsplatz"),
                    Description = Uebersetzung.TT("Installiert die Anwendungen zur Verbindung mit einer Server-Installation."),
                    AdditionalDescription = Uebersetzung.TT("Ein Wechsel zu \"Arbeitsplatz\" löscht alle Daten, die zu einer Serverinstallation gehören. Wählen Sie dies nur aus, wenn Sie absolut sicher sind, dass es sich bei dieser Installation nicht um eine Serverinstallation handelt."),
                    Icon = "/IxveNor.Setup.Controls;component/Resources/Images/desktop-solid.svg",
                    SelectSetupTypeCommand = new RelayCommand(o =>
                    {
                        // Workplace only: server flag cleared; the AdditionalDescription warns
                        // that this deletes server data.
                        installationOptions.IsServerInstallation = false;
                        installationOptions.IsWorkplaceInstallation = true;
                        logger.LogDebug($"Auswahl von \"Arbeitsplatz\"; IsServerInstallation={installationOptions.IsServerInstallation}, IsWorkplaceInstallation={installationOptions.IsWorkplaceInstallation}");
                        appManager.NavigateTo<ProgramSelectorViewModel>();
                    }),
                    IsLastType = true
                }
            };
        }

        /// <summary>
        /// Bound by the view to leave this page.
        /// </summary>
        public ICommand GoBackCommand { get; }
        /// <summary>
        /// Filled once in the constructor; the last entry is marked with IsLastType.
        /// </summary>
        public ObservableCollection<SetupType> AvailableSetupTypes { get; }
    }
}
