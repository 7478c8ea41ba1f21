using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace IxveNor.Setup.Wpf.Extensions
{
    /// <summary>Turns an int indent into a left margin, e.g. the feature indent of the program list.</summary>
    public class IndentToMarginConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => new Thickness(value is int indent ? indent : 0, 0, 0, 0);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>Negates a bool, e.g. IsStatic to IsEnabled.</summary>
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is true);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is true);
    }

    /// <summary>False shows the element and true collapses it: the opposite of BooleanToVisibilityConverter.</summary>
    public class InverseBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? Visibility.Collapsed : Visibility.Visible;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is Visibility.Visible);
    }
}
