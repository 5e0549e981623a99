/*
 * Shows UTC times in the device's local zone and turns edited times back into UTC.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace TimeAndAttendance.ValueConverters
{
    public class UtcToLocalValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // SpecifyKind treats Unspecified or Local values as UTC before converting them; values
            // that are not dates pass through unchanged.
            return value is DateTime dtValue ? DateTime.SpecifyKind(dtValue, DateTimeKind.Utc).ToLocalTime() : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime dtValue ? dtValue.ToUniversalTime() : value;
        }
    }
}
