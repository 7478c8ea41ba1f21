using System.Windows.Controls;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Uninstaller.Wpf.Views
{
    /// <summary>
    /// Interaction logic for UninstallProcessView.xaml
    /// </summary>
    public partial class UninstallProcessView : UserControl
    {
        public UninstallProcessView()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(UninstallProcessView));
            InitializeComponent();
            // Both handlers run until their first await, so the removal and the progress refresh
            // run side by side.
            Loaded += async (s, e) =>
            {
                if (DataContext is UninstallProcessViewModel vm)
                {
                    await vm.StartUninstallation();
                    // After a cancel of the user the programs still installed are listed again.
                    if (vm.UninstallationWasCanceled())
                    {
                        App.NavigateTo<UninstallProgramViewModel>();
                        return;
                    }
                    App.NavigateTo<UninstallSuccessViewModel>();
                }
            };
            Loaded += async (s, e) =>
            {
                if (DataContext is UninstallProcessViewModel vm)
                {
                    await vm.RefreshActualProgress();
                }
            };
        }
    }
}
