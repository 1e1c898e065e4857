/*
 * Inverts a boolean for WPF data binding in both directions; any value that is not a bool,
 * including null, converts to false instead of throwing.
 */
using System;
using System.Windows.Data;

namespace KeypadUtility.Common
{
    public class BoolReverseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
        {
            return value is bool ? !(bool)value : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is bool ? !(bool)value : false;
        }
    }
}
