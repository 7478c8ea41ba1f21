// Stand-in for the maker's installer engine (IxveNor.Setup.Controls, not part of this repository): its WPF
// parts, plain.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace IxveNor.Setup.Controls
{
    /// <summary>Turns the Indent of a program row into a left margin: features are drawn in from their program.</summary>
    public class IndentToMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new Thickness(value is int indent ? indent : 0, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
