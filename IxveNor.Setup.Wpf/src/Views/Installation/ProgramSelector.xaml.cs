/*
 * Checks requirements when the page loads. If they are not met, the user goes back to the
 * installation selector; otherwise packages are loaded and then preselected.
 */
using System.Windows;
using System.Windows.Controls;
using IxveNor.Setup.Wpf.ViewModels.Pages;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Wpf.Views.Installation
{

    /// <summary>
    /// Interaction logic for ProgramSelector.xaml
    /// </summary>
    public partial class ProgramSelector : UserControl
    {

        public ProgramSelector()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(ProgramSelector));
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                if (DataContext is ProgramSelectorViewModel vm)
                {
                    if (await vm.MeetRequirements() == false)
                    {
                        App.NavigateTo<InstallationSelectorViewModel>();
                    }
                    else
                    {
                        await vm.LoadPackages();
                        // Awaited after LoadPackages, so preselection starts only once loading has
                        // finished.
                        await vm.PreSelectPackages();
                    }
                }
            };
        }
    }
}
