// Stand-in for the maker's installer engine (IxveNor.Setup.Controls, not part of this repository): its WPF
// parts, plain.
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml.Linq;

namespace IxveNor.Setup.Controls
{
    /// <summary>Turns the pack URI of an SVG file of path elements into an image of those paths.</summary>
    public class SvgImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string uri) || string.IsNullOrEmpty(uri))
                return null;

            using var stream = Application.GetResourceStream(new Uri(uri, UriKind.Relative)).Stream;
            var drawing = new DrawingGroup();
            foreach (var path in XDocument.Load(stream).Descendants().Where(x => x.Name.LocalName == "path"))
                drawing.Children.Add(new GeometryDrawing(SystemColors.ControlTextBrush, null, Geometry.Parse((string)path.Attribute("d"))));
            return new DrawingImage(drawing);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
