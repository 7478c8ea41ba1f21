/*
 * Builds the list of installed programs once the success page has loaded. A mouse-button handler
 * opens the installation protocol through the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation
{

    /// <summary>
    /// Interaction logic for InstallationSuccess.xaml
    /// </summary>
    public partial class InstallationSuccess : UserControl
    {
        public InstallationSuccess()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(InstallationSuccess));
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                if (DataContext is InstallationSuccessViewModel vm)
                {
                    await vm.BuildInstalledProgramsList();
                }
            };
        }

        /// <summary>
        /// Does nothing unless the DataContext is an InstallationSuccessViewModel.
        /// </summary>
        private void ShowProtocoll(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is InstallationSuccessViewModel vm)
            {
                vm.OpenProtocoll();
            }
        }
    }
}
