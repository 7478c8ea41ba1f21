using System.Windows.Controls;
using Microsoft.Extensions.Logging;

namespace IxveNor.Setup.Wpf.Views.Installation
{
    /// <summary>
    /// Interaction logic for SetupType.xaml. The choice runs through the commands of the listed types.
    /// </summary>
    public partial class SetupType : UserControl
    {
        public SetupType()
        {
            App.Resolve<ILogger>().LogDebug("Öffne '{name}' Ansicht", nameof(SetupType));
            InitializeComponent();
        }
    }
}
