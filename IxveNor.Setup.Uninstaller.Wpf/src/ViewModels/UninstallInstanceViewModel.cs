/*
 * Loads the installations that can be uninstalled and exposes them as
 * InstallationSelectionViewModel entries for the instance selection view. LoadInstallations has
 * IUninstallRuntimeConfiguration load and then validate its database before reading the
 * installation list, and it sets IsLoadingInstallations around that work. Each entry's command
 * stores the chosen installation in the runtime configuration and navigates to
 * UninstallProgramViewModel. Language changes are passed on to every entry.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Runtime;
using IxveNor.Setup.Manager.Interfaces.Runtime.Uninstaller;

namespace IxveNor.Setup.Uninstaller.Wpf.ViewModels
{
    public class UninstallInstanceViewModel : BaseViewModel
    {
        private bool _isLoadingInstallations;

        private IRuntimeInformations RuntimeInformations { get; }
        private IUninstallRuntimeConfiguration RuntimeConfiguration { get; }
        private ILogger Logger { get; }

        public ObservableCollection<InstallationSelectionViewModel> Installations { get; } = new ObservableCollection<InstallationSelectionViewModel>();

        public UninstallInstanceViewModel(ILogger logger, IUninstallRuntimeConfiguration uninstallRuntimeConfiguration, IRuntimeInformations runtimeInformations)
        {
            RuntimeInformations = runtimeInformations;
            RuntimeConfiguration = uninstallRuntimeConfiguration;
            Logger = logger;
        }

        public bool IsLoadingInstallations
        {
            get => _isLoadingInstallations;
            set
            {
                _isLoadingInstallations = value;
                OnPropertyChanged(nameof(IsLoadingInstallations));
            }
        }

        public override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            foreach (InstallationSelectionViewModel installation in Installations)
            {
                installation.OnLanguageChanged();
            }
        }

        public async Task<bool> LoadInstallations()
        {
            // A non-empty list is reused, so repeat calls skip the database. An empty result is
            // loaded again on the next call.
            if (Installations.Any())
            {
                Logger.LogDebug("Die Installationsinformationen wurden bereits einmal geladen und nun wieder verwendet");
                return true;
            }

            IsLoadingInstallations = true;

            Logger.LogInformation("Lade alle deinstallierbaren Installationen");

            // Validation runs after loading, and the list is read only after both steps.
            await RuntimeConfiguration.LoadInstallationsFromUninstallerDatabase();

            await RuntimeConfiguration.ValidateInstallationsFromUninstallerDatabase();

            var installations = RuntimeConfiguration.GetInstallations();

            foreach (var installation in installations)
            {
                // Each installation gets the InstallerSetup that matches its instance number.
                var setupConfiuguration = RuntimeConfiguration.GetInstallerSetup(installation.InstanceNumber);

                // The last installation in the configuration's list is flagged as the oldest. Each
                // command captures the installation of its own loop pass.
                Installations.Add(new InstallationSelectionViewModel(setupConfiuguration, installation, new RelayCommand(o =>
                {
                    RuntimeConfiguration.SetInstallationToUninstall(installation);
                    App.NavigateTo<UninstallProgramViewModel>();
                }), installations.Last() == installation, RuntimeInformations));
            }

            await Task.Yield();

            IsLoadingInstallations = false;

            return true;
        }
    }
}
