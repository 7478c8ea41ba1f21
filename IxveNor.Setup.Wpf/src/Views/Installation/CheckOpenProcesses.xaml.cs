/*
 * Searches for open processes when the view loads and moves on to the installation page only when
 * the view model reports true. Otherwise the user stays on this page.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation
{

    /// <summary>
    /// Interaction logic for CheckOpenProcesses.xaml
    /// </summary>
    public partial class CheckOpenProcesses : UserControl
    {

        public CheckOpenProcesses()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(CheckOpenProcesses));
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                if (DataContext is CheckOpenProcessesViewModel vm && await vm.SearchOpenProcesses())
                {
                    App.NavigateTo<InstallationProcessViewModel>();
                }
            };
        }
    }
}
