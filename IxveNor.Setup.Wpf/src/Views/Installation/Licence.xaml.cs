/*
 * Loads the licence text through the view model once the page has loaded. The handler does nothing
 * when the DataContext is of another type.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Wpf.ViewModels.Pages;

namespace IxveNor.Setup.Wpf.Views.Installation
{

    /// <summary>
    /// Interaction logic for Licence.xaml
    /// </summary>
    public partial class Licence : UserControl
    {


        public Licence()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(Licence));
            InitializeComponent();
            Loaded += async (s, e) =>
            {
                if (DataContext is LicenceViewModel vm)
                {
                    await vm.LoadLicenceText();
                }
            };
        }
    }
}
