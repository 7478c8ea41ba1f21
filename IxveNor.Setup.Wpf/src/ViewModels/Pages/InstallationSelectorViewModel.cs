/*
 * Lists existing installations on the selector page and lets the user either update one or start a
 * new installation. Both paths record the choice with SetUpdateInstallation and then navigate: to
 * a setup-type page when that choice is still open, otherwise to program selection.
 * FillInstallationsList builds the list once and turns off new installations when the only
 * existing one is single-instance.
 */
using Microsoft.Extensions.Logging;
using IxveNor.Logging.Attributes;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Wpf.Manager;
using IxveNor.Setup.Wpf.ViewModels.Controls;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using IxveNor.Setup.Translation;
using IxveNor.Setup.Models.Setup;
using IxveNor.Setup.Models.DTO;
using IxveNor.Setup.Models.Configuration;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class InstallationSelectorViewModel : BaseViewModel
    {
        [DI] private IRuntimeInformations RuntimeInformations { get; }
        public ISetupRuntimeConfiguration RuntimeConfiguration { get; }
        [DI] private ILogger Logger { get; }
        public ObservableCollection<InstallationSelectionViewModel> Installations { get; }
            = new ObservableCollection<InstallationSelectionViewModel>();

        public ICommand NewInstallationCommand { get; }
        public bool CanInstallNew { get; private set; }
        [DI]
        private IAppManager AppManager { get; }

        public InstallationSelectorViewModel(
            IAppManager appManager,
            ILogger logger,
            ISetupRuntimeConfiguration configuration,
            IRuntimeInformations runtimeInformations)
        {
            RuntimeInformations = runtimeInformations;
            RuntimeConfiguration = configuration;
            Logger = logger;

            CanInstallNew = true;
            
            AppManager = appManager;

            // Passes null instead of an installation, unlike the per-entry commands below. A setup
            // that allows workplace installation asks for the setup type next; otherwise it goes
            // straight to program selection.
            NewInstallationCommand = new RelayCommand(o =>
            {
                RuntimeConfiguration.SetUpdateInstallation(null, true);
                if (RuntimeConfiguration.GetSetupConfiguration().WorkplaceInstallationIsPossible)
                {
                    AppManager.NavigateTo<SetupTypeViewModel>();
                }
                else
                {
                    AppManager.NavigateTo<ProgramSelectorViewModel>();
                }
            });
        }

        /// <summary>
        /// Builds the list only once: a later call finds it filled and returns at once, so
        /// installations added after the first call are not shown. Each entry gets a command that
        /// selects its installation for update.
        /// </summary>
        public async Task<bool> FillInstallationsList()
        {
            if (Installations.Any())
            {
                Logger.LogDebug("Die Installationsinformationen wurden bereits einmal geladen und nun wieder verwendet");

                return true;
            }

            var installations = RuntimeConfiguration.GetInstallations();

            foreach (var installation in installations)
            {
                Installations.Add(new InstallationSelectionViewModel(RuntimeConfiguration.GetSetupConfiguration(), installation, new RelayCommand(o =>
                {
                    RuntimeConfiguration.SetUpdateInstallation(installation, true);
                    // An installation with no recorded workplace choice (null) goes to the update
                    // setup-type page first.
                    if (installation.IsWorkplaceInstallation == null)
                    {
                        AppManager.NavigateTo<SetupTypeUpdateViewModel>();
                    }
                    else
                    {
                        AppManager.NavigateTo<ProgramSelectorViewModel>();
                    }
                }), installations.Last() == installation, RuntimeInformations));
            }

            // With exactly one installation that is single-instance, the new-installation option
            // is turned off; any other count leaves it on.
            if (installations.Count() == 1 && installations.First().IsSingleInstanceInstallation)
            {
                CanInstallNew = false;
                OnPropertyChanged(nameof(CanInstallNew));
            }

            await Task.Yield();

            return true;
        }

        /// <summary>
        /// Forwards the language change to every entry so each can refresh its own texts.
        /// </summary>
        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            foreach (var installation in Installations)
            {
                installation.OnLanguageChanged();
            }
        }
    }
}
