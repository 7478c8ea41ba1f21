using System.Windows.Controls;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Uninstaller.Wpf.Views
{
    /// <summary>
    /// Interaction logic for CheckOpenProcessesView.xaml
    /// </summary>
    public partial class CheckOpenProcessesView : UserControl
    {
        public CheckOpenProcessesView()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(CheckOpenProcessesView));
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                // The search polls on after "Zurück" or "Weiter", so it moves on only while this
                // page is still the one shown; otherwise a second removal would start.
                if (DataContext is CheckOpenProcessesViewModel vm && await vm.SearchOpenProcesses()
                    && App.Resolve<UninstallerWindowViewModel>().CurrentViewModel == vm)
                {
                    App.NavigateTo<UninstallProcessViewModel>();
                }
            };
        }
    }
}
