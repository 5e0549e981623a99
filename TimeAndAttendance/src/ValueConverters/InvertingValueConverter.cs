/*
 * Negates a boolean binding in both directions.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace TimeAndAttendance.ValueConverters
{
    public class InvertingValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not true, including null or a value that is not a boolean, becomes
            // true.
            return !(value is bool blnValue && blnValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool blnValue && blnValue);
        }
    }
}
