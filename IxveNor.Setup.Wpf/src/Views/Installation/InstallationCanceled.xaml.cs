/*
 * Shows the page for a canceled installation after logging that it opened. A mouse-button handler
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
    /// Interaction logic for InstallationCanceled.xaml
    /// </summary>
    public partial class InstallationCanceled : UserControl
    {

        public InstallationCanceled()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(InstallationCanceled));
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing when the DataContext is not an InstallationCanceledViewModel.
        /// </summary>
        private void ShowProtocoll(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is InstallationCanceledViewModel vm)
            {
                vm.OpenProtocoll();
            }
        }
    }
}
