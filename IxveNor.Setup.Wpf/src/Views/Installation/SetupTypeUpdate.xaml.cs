using System.Windows.Controls;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Wpf.Views.Installation
{
    /// <summary>
    /// Interaction logic for SetupTypeUpdate.xaml. The choice runs through the commands of the listed types.
    /// </summary>
    public partial class SetupTypeUpdate : UserControl
    {
        public SetupTypeUpdate()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(SetupTypeUpdate));
            InitializeComponent();
        }
    }
}
