/*
 * Runs the view model's check once the control has loaded. Unlike the other pages, this view logs
 * nothing and does not navigate by itself.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation
{

    /// <summary>
    /// Interaction logic for ExecuteCheck.xaml
    /// </summary>
    public partial class ExecuteCheck : UserControl
    {

        public ExecuteCheck()
        {
            InitializeComponent();
            Loaded += async (sender, e) =>
            {
                if (DataContext is ExecuteCheckViewModel vm)
                {
                    await vm.ExecuteCheck();
                }
            };
        }
    }
}
