using Xamarin.Forms;

using TimeAndAttendance.Interfaces;

namespace TimeAndAttendance.Helpers
{
    /// <summary>
    /// Hands the platform's tag reader, which the platform registers with the DependencyService,
    /// to the tag page.
    /// </summary>
    public static class NfcScanner
    {
        public static INfcScanner Current { get; private set; }

        public static void Init()
        {
            Current = DependencyService.Get<INfcScanner>();
        }
    }
}
