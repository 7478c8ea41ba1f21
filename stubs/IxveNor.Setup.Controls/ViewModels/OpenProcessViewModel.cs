// Stand-in for the maker's installer engine (IxveNor.Setup.Controls, not part of this repository): its WPF
// parts, plain.
using System.Windows.Media.Imaging;

namespace IxveNor.Setup.Controls.ViewModels
{
    /// <summary>A running program that must be closed.</summary>
    public class OpenProcessViewModel : BaseViewModel
    {
        public string Name { get; set; }

        public string IconName { get; set; }

        public BitmapImage Icon { get; set; }

        public string Description { get; set; }
    }
}
