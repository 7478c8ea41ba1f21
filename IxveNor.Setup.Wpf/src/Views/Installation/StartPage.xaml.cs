/*
 * Code-behind for the start page that logs its opening and, once loaded, waits for installations
 * to load before moving on to installation selection.
 */
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation;

public partial class StartPage : UserControl
{
    public StartPage()
    {
        App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(StartPage));
        InitializeComponent();

        Loaded += async (s, e) =>
        {
            // Without a StartPageViewModel as DataContext, nothing is loaded or navigated.
            if (DataContext is StartPageViewModel vm)
            {
                await vm.LoadInstallations();
                App.NavigateTo<InstallationSelectorViewModel>();
            }
        };
    }
}
