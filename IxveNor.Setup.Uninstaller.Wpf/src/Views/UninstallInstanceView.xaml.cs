using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Uninstaller.Wpf.Views
{
    /// <summary>
    /// Interaction logic for UninstallInstanceView.xaml
    /// </summary>
    public partial class UninstallInstanceView : UserControl
    {
        public UninstallInstanceView()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(UninstallInstanceView));
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                if (DataContext is UninstallInstanceViewModel vm)
                {
                    await vm.LoadInstallations();
                    NoInstallationsText.Visibility = vm.Installations.Any() ? Visibility.Collapsed : Visibility.Visible;
                }
            };
        }
    }
}
