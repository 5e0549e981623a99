/*
 * Turns a file name written in XAML into an image loaded from this assembly's embedded resources.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TimeAndAttendance.Extensions
{
    /// <summary>
    /// An image embedded in this assembly under TimeAndAttendance.Images, named by file name.
    /// </summary>
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension<ImageSource>
    {
        public string Source { get; set; }

        public ImageSource ProvideValue(IServiceProvider serviceProvider)
        {
            // A Source of "logo.png" becomes the resource name TimeAndAttendance.Images.logo.png;
            // a null Source gives no image instead of a lookup.
            return Source == null ? null : ImageSource.FromResource("TimeAndAttendance.Images." + Source, typeof(ImageResourceExtension).Assembly);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
