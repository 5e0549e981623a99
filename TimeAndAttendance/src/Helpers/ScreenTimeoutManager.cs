using System;

using Xamarin.Forms;

using TimeAndAttendance.ViewModels;

namespace TimeAndAttendance.Helpers
{
    /// <summary>
    /// Keeps the screen on, and tells the current page's view model when the screen has been left
    /// alone longer than Expiry. Each page shown, each new Expiry, and each touch or key press that
    /// the platform tells of counts as use.
    /// </summary>
    public static class ScreenTimeoutManager
    {
        private static DateTime ms_dtLastUse = DateTime.UtcNow;
        private static TimeSpan ms_tsExpiry;

        public static TimeSpan Expiry
        {
            get { return ms_tsExpiry; }
            set { ms_tsExpiry = value; ms_dtLastUse = DateTime.UtcNow; }
        }

        // off while the camera or a picker has the foreground
        public static bool Enabled { get; set; } = true;

        // the platform's word of a touch or key press
        public static void OnUserInteraction()
        {
            ms_dtLastUse = DateTime.UtcNow;
        }

        public static void Init()
        {
            Xamarin.Essentials.DeviceDisplay.KeepScreenOn = true;
            Expiry = TimeSpan.FromSeconds(AppSettings.ScreenTimeout);

            Application.Current.PageAppearing += (object sender, Page pPage) => ms_dtLastUse = DateTime.UtcNow;

            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (!Enabled)
                {
                    ms_dtLastUse = DateTime.UtcNow;
                }
                else if (DateTime.UtcNow - ms_dtLastUse > ms_tsExpiry)
                {
                    ms_dtLastUse = DateTime.UtcNow;
                    BaseViewModel.DispatchScreenTimeout();
                }

                return true;
            });
        }
    }
}
