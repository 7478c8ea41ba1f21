/*
 * Logs the opening of the options page and asks the view model to load its settings whenever the
 * Loaded event fires. Unlike the other pages, this handler is synchronous and awaits nothing.
 */
using System.Windows;
using System.Windows.Controls;
using IxveNor.Setup.Manager.BackgroundTasks;
using IxveNor.Setup.Wpf.ViewModels.Pages;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Wpf.Views.Installation
{
    /// <summary>
    /// Interaction logic for InstallationOptions.xaml
    /// </summary>
    public partial class InstallationOptions : UserControl
    {

        public InstallationOptions()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(InstallationOptions));
            InitializeComponent();
            Loaded += (s, e) =>
            {
                if (DataContext is InstallationOptionsViewModel vm)
                {
                    vm.LoadSettings();
                }
            };
        }
    }
}
