/*
 * Lets a binding show stored image bytes, in one direction only.
 */
using System;
using System.Globalization;
using System.IO;

using Xamarin.Forms;

namespace TimeAndAttendance.ValueConverters
{
    /// <summary>
    /// Shows image bytes as an image; no bytes show none.
    /// </summary>
    public class ImageByteArrayValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The factory makes a new MemoryStream over the array each time the image loads, so
            // the image can be read more than once; null or any value that is not a byte array
            // gives no image.
            return value is byte[] abytImage ? ImageSource.FromStream(() => new MemoryStream(abytImage)) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
