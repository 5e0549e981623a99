/*
 * Maps a boolean binding to either of two values of any type set in XAML, and back again.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace TimeAndAttendance.ValueConverters
{
    /// <summary>
    /// Shows TrueValue for true and FalseValue for anything else.
    /// </summary>
    public class BooleanValueConverter<T> : IValueConverter
    {
        public T TrueValue { get; set; }

        public T FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool blnValue && blnValue ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Gives true only for a value equal to TrueValue, so FalseValue or any other value,
            // null included, comes back false.
            return Equals(value, TrueValue);
        }
    }
}
