/*
 * Runs the installation manager's pre-installation check as a page step and routes on its outcome.
 * The callback it passes warns the user when the check reports a server version older than the
 * setup, and answers false only in that case. A true overall result moves on to the installation
 * path check; otherwise the app returns to the previous view.
 */
using IxveNor.Setup.Controls.Interfaces;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Models.Enums.Setup;
using IxveNor.Setup.Translation;
using IxveNor.Setup.Wpf.Manager;
using System.Threading.Tasks;
using System.Windows;

namespace IxveNor.Setup.Wpf.ViewModels.Pages
{
    public class ExecuteCheckViewModel : BaseViewModel
    {
        public ExecuteCheckViewModel(IInstallationManager installationManager, IMessageBoxManager messageBoxManager,
            IAppManager appManager)
        {
            MessageBoxManager = messageBoxManager;
            InstallationManager = installationManager;
            AppManager = appManager;
        }
        private IMessageBoxManager MessageBoxManager { get; }
        private IInstallationManager InstallationManager { get; }
        private IAppManager AppManager { get; }
        public async Task ExecuteCheck()
        {
            // The callback returns false only for InvalidServerVersion, after the warning has been
            // shown. All other check results answer true.
            var result = await InstallationManager.ExecuteCheck(async checkResult =>
            {
                if (checkResult == ExecuteCheckResult.InvalidServerVersion)
                {
                    await MessageBoxManager.Show(Uebersetzung.TT("Die Version des IxveNor Servers ist kleiner als die des Setups. Das Update kann nicht durchgeführt werden."), Uebersetzung.TT("Hinweis"),
                    MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                    return false;
                }
                return true;
            });

            // The combined result decides direction: forward to the path checks, or back to where
            // the user came from.
            if (result)
            {
                AppManager.NavigateTo<CheckInstallationPathsViewModel>();
            }
            else
            {
                AppManager.NavigateToPreviousView();
            }
        }
    }
}
