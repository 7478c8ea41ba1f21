/*
 * Fills the list of installations when the view loads and skips this page when the list is empty.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IxveNor.Setup.Wpf.ViewModels.Pages;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Wpf.Views.Installation
{

    /// <summary>
    /// Interaction logic for InstallationSelector.xaml
    /// </summary>
    public partial class InstallationSelector : UserControl
    {

        public InstallationSelector()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(InstallationSelector));
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                if (DataContext is InstallationSelectorViewModel vm)
                {
                    await vm.FillInstallationsList();
                    // With no installations, the setup configuration picks the next page: the
                    // setup type page when a workplace installation is possible, otherwise the
                    // program selector. A non-empty list keeps the user here.
                    if (vm.Installations.Any() == false)
                    {
                        if (vm.RuntimeConfiguration.GetSetupConfiguration().WorkplaceInstallationIsPossible)
                        {
                            App.NavigateTo<SetupTypeViewModel>();
                        }
                        else
                        {
                            App.NavigateTo<ProgramSelectorViewModel>();
                        }
                    }
                }
            };
        }
    }
}
