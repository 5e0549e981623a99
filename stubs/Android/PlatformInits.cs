// Stand-in for the Android platform set-up calls of Xamarin.Essentials and ZXing.Net.Mobile.Forms
// that the Android head's MainActivity makes. On the stand-in device the Essentials members and the scanner view
// need no activity and no permission requests, so these only let the start run.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity aActivity, Bundle bState)
        {
        }

        public static void OnRequestPermissionsResult(int intRequestCode, string[] astrPermissions, Permission[] apGrantResults)
        {
        }
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init()
        {
        }
    }
}
