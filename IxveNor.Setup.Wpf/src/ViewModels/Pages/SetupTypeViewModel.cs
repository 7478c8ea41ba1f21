/*
 * Builds the setup-type choice page for a new installation. Three types are offered, server plus
 * workplace, server only, and workplace only. Each command sets the server and workplace flags on
 * the installation options from the runtime configuration, logs the result, and navigates to the
 * program selector. GoBackCommand returns to the start page.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Translation;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Wpf.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class SetupTypeViewModel : BaseViewModel
    {
        private ISetupRuntimeConfiguration RuntimeConfiguration { get; }

        public SetupTypeViewModel(ISetupRuntimeConfiguration setupRuntimeConfiguration, IAppManager appManager, ILogger logger)
        {
            RuntimeConfiguration = setupRuntimeConfiguration;

            // Returns to the start page; the installation options are left as they are.
            GoBackCommand = new RelayCommand(o => appManager.NavigateTo<StartPageViewModel>());

            // Fetched once and captured by the three commands; each sets both flags, so switching
            // choices overwrites the previous one fully.
            IInstallationOptions installationOptions = RuntimeConfiguration.GetInstallationOptions();
            AvailableSetupTypes = new ObservableCollection<SetupType>
            {
                new ()
                {
                    // Server plus workplace sets both flags true.
                    Name = Uebersetzung.TT("Server + Arbeitsplatz"),
                    Description = Uebersetzung.TT("Installiert den IxveNor Server und die Anwendungen."),
                    Icon = "/IxveNor.Setup.Controls;component/Resources/Images/computer-solid.svg",
                    SelectSetupTypeCommand = new RelayCommand(o =>
                    {
                        // Flags are stored before navigation so the recorded choice is in place
                        // when the next page opens.
                        installationOptions.IsServerInstallation = true;
                        installationOptions.IsWorkplaceInstallation = true;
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
                        // Server only: workplace flag false.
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
                    Icon = "/IxveNor.Setup.Controls;component/Resources/Images/desktop-solid.svg",
                    SelectSetupTypeCommand = new RelayCommand(o =>
                    {
                        // Workplace only: server flag false.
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
        /// Filled once in the constructor with three fixed entries; only the last is marked
        /// IsLastType.
        /// </summary>
        public ObservableCollection<SetupType> AvailableSetupTypes { get; }
    }
}
