// Stand-in for the maker's installer engine (IxveNor.Setup.Controls, not part of this repository): its WPF
// parts, plain.
using System.Windows;
using System.Windows.Media;

namespace IxveNor.Setup.Controls
{
    public enum ThemeBrush
    {
        App,
    }

    /// <summary>An application whose brushes come from its resources, e.g. "AppBrush".</summary>
    public class ThemableApplication : Application
    {
        public static SolidColorBrush GetBrush(ThemeBrush brush)
        {
            return Current?.TryFindResource(brush + "Brush") as SolidColorBrush ?? SystemColors.HotTrackBrush;
        }
    }
}
