/*
 * Compares a bound value with the ConverterParameter, in one direction only.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace TimeAndAttendance.ValueConverters
{
    /// <summary>
    /// True when the value equals the ConverterParameter.
    /// </summary>
    public class EqualityBooleanValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Object.Equals is used, so a parameter given in XAML as a string matches only a
            // string: an int 2 does not equal "2".
            return Equals(value, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
