/*
 * Two WPF value converters that invert a bool for bindings: one negates it both ways, the other
 * maps it to Visibility and back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace IxveNor.Setup.Wpf.Extensions
{
    /// <summary>Negates a bool, e.g. IsStatic to IsEnabled.</summary>
    public class InverseBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Null or any value that is not a boxed true yields true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is true);

        /// <summary>
        /// The same negation both ways, so a two-way binding round-trips unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is true);
    }

    /// <summary>False shows the element and true collapses it: the opposite of BooleanToVisibilityConverter.</summary>
    public class InverseBooleanToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Null or non-bool values count as false and show the element.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is true ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Both Hidden and Collapsed convert back to true.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is Visibility.Visible);
    }
}
