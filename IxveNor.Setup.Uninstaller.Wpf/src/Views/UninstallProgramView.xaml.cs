using System.Windows.Controls;
using IxveNor.Setup.Uninstaller.Wpf.ViewModels;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Uninstaller.Wpf.Views
{
    /// <summary>
    /// Interaction logic for UninstallProgramView.xaml
    /// </summary>
    public partial class UninstallProgramView : UserControl
    {
        public UninstallProgramView()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(UninstallProgramView));
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                // LoadPrograms appends, so it runs only while the list is empty.
                if (DataContext is UninstallProgramViewModel vm && vm.Programs.Count == 0)
                {
                    await vm.LoadPrograms();
                }
            };
        }
    }
}
