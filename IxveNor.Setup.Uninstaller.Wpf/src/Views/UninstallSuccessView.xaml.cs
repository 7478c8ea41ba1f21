using System.Windows.Controls;
using System.Windows.Input;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Uninstaller.Wpf.Views
{
    /// <summary>
    /// Interaction logic for UninstallSuccessView.xaml
    /// </summary>
    public partial class UninstallSuccessView : UserControl
    {
        public UninstallSuccessView()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(UninstallSuccessView));
            InitializeComponent();
        }

        /// <summary>
        /// Opens the protocol when the link text is clicked; the handler is wired in the XAML.
        /// </summary>
        private void ShowProtocoll(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is UninstallSuccessViewModel vm)
            {
                vm.OpenProtocoll();
            }
        }
    }
}
