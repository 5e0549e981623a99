using System;
using System.Globalization;

using Xamarin.Forms;

namespace TimeAndAttendance.ValueConverters
{
    /// <summary>
    /// Between an enum value and its number, such as a Picker's SelectedIndex.
    /// </summary>
    public class IntEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Enum eValue ? System.Convert.ToInt32(eValue) : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int intValue ? Enum.ToObject(targetType, intValue) : null;
        }
    }
}
