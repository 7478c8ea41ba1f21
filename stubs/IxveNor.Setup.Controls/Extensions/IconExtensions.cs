// Stand-in for the maker's installer engine (IxveNor.Setup.Controls, not part of this repository): its WPF
// parts, plain.
using System;
using System.IO;
using System.Windows.Media.Imaging;
using IxveNor.Setup.Models;
using IxveNor.Setup.Models.Interfaces;
using IxveNor.Setup.Models.Setup;

namespace IxveNor.Setup.Controls.Extensions
{
    public static class IconExtensions
    {
        /// <summary>The icon file, relative to the icons folder; null when there is none.</summary>
        public static BitmapImage GetBitmapWithPath(this Icons icons, IComparablePath path)
        {
            if (ComparablePath.IsNullOrEmpty(path))
                return null;

            var file = Path.IsPathRooted(path.NormalizedPath) ? path.NormalizedPath : icons.Directory.Combine(path.NormalizedPath).NormalizedPath;
            if (!File.Exists(file))
                return null;

            var image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(file);
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
