/*
 * Shows a bell glyph and a message count in one label, and passes taps to a bound command. Each
 * bindable property pushes its new value into the private label or tap recognizer through its
 * change callback.
 */
using System.Windows.Input;

using Xamarin.Forms;

namespace TimeAndAttendance.Controls
{
    /// <summary>
    /// A bell with the number of messages beside it; tapping it runs TappedCommand.
    /// </summary>
    public class NotificationBell : ContentView
    {
        public static BindableProperty NotificationCountProperty = BindableProperty.Create(nameof(NotificationCount), typeof(int), typeof(NotificationBell), 0, propertyChanged: OnNotificationCountChanged);
        public static BindableProperty TappedCommandProperty = BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(NotificationBell), null, propertyChanged: OnTappedCommandChanged);

        /// <summary>
        /// Starts with the text the count callback would build for the default of 0, because the
        /// callback does not run while the property keeps its default.
        /// </summary>
        private readonly Label m_lblCount = new Label { Text = "\U0001F514 0", VerticalTextAlignment = TextAlignment.Center };
        private readonly TapGestureRecognizer m_tgrTap = new TapGestureRecognizer();

        public int NotificationCount
        {
            get => (int)GetValue(NotificationCountProperty);
            set => SetValue(NotificationCountProperty, value);
        }

        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }

        public NotificationBell()
        {
            // The colour follows the BarTextColor resource and changes if that resource is
            // replaced at run time.
            m_lblCount.SetDynamicResource(Label.TextColorProperty, "BarTextColor");
            Content = m_lblCount;
            GestureRecognizers.Add(m_tgrTap);
        }

        /// <summary>
        /// newValue is joined as it is, so a count of 3 shows the bell followed by 3.
        /// </summary>
        private static void OnNotificationCountChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((NotificationBell)bindable).m_lblCount.Text = "\U0001F514 " + newValue;
        }

        private static void OnTappedCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((NotificationBell)bindable).m_tgrTap.Command = (ICommand)newValue;
        }
    }
}
