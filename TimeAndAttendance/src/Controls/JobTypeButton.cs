/*
 * Swaps a button's image and text colour between an enabled pair and a disabled pair. UpdateLook
 * picks from the pair by IsEnabled. It runs when IsEnabled changes, caught in OnPropertyChanged,
 * and when any of the four look properties is set, through OnLookChanged, so the order in which
 * XAML sets them does not matter.
 */
using Xamarin.Forms;

namespace TimeAndAttendance.Controls
{
    /// <summary>
    /// A button whose image and text colour follow whether its command can run.
    /// </summary>
    public class JobTypeButton : Button
    {
        /// <summary>
        /// Setting any of the four calls OnLookChanged, so a new DisabledImage on a button that is
        /// already disabled shows at once; with the defaults, the button has no image and
        /// Color.Default text.
        /// </summary>
        public static BindableProperty EnabledImageProperty = BindableProperty.Create(nameof(EnabledImage), typeof(ImageSource), typeof(JobTypeButton), null, propertyChanged: OnLookChanged);
        public static BindableProperty DisabledImageProperty = BindableProperty.Create(nameof(DisabledImage), typeof(ImageSource), typeof(JobTypeButton), null, propertyChanged: OnLookChanged);
        public static BindableProperty TextColorEnabledProperty = BindableProperty.Create(nameof(TextColorEnabled), typeof(Color), typeof(JobTypeButton), Color.Default, propertyChanged: OnLookChanged);
        public static BindableProperty TextColorDisabledProperty = BindableProperty.Create(nameof(TextColorDisabled), typeof(Color), typeof(JobTypeButton), Color.Default, propertyChanged: OnLookChanged);

        public ImageSource EnabledImage
        {
            get => (ImageSource)GetValue(EnabledImageProperty);
            set => SetValue(EnabledImageProperty, value);
        }

        public ImageSource DisabledImage
        {
            get => (ImageSource)GetValue(DisabledImageProperty);
            set => SetValue(DisabledImageProperty, value);
        }

        public Color TextColorEnabled
        {
            get => (Color)GetValue(TextColorEnabledProperty);
            set => SetValue(TextColorEnabledProperty, value);
        }

        public Color TextColorDisabled
        {
            get => (Color)GetValue(TextColorDisabledProperty);
            set => SetValue(TextColorDisabledProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only IsEnabled is watched here; every other property change goes to the base alone.
            if (propertyName == IsEnabledProperty.PropertyName)
            {
                UpdateLook();
            }
        }

        private static void OnLookChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((JobTypeButton)bindable).UpdateLook();
        }

        private void UpdateLook()
        {
            // Both lines read IsEnabled at the same moment, so the image and the colour always
            // come from the same pair.
            ImageSource = IsEnabled ? EnabledImage : DisabledImage;
            TextColor = IsEnabled ? TextColorEnabled : TextColorDisabled;
        }
    }
}
