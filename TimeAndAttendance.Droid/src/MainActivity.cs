using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms;

using TimeAndAttendance.Droid.PlatformDependencies;
using TimeAndAttendance.Interfaces;

namespace TimeAndAttendance.Droid
{
    [Activity(Label = "Time & Attendance", MainLauncher = true)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // device name, location, camera and pickers
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);
            // the barcode scanner view
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            NfcScanner.Init(this);
            // the shared app's tag page reads tags through this
            DependencyService.Register<INfcScanner, NfcScanner>();

            LoadApplication(new App());
        }

        protected override void OnResume()
        {
            base.OnResume();
            NfcScanner.OnResume();
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            NfcScanner.OnNewIntent(intent);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        // Android tells of every touch or key press here: each counts as use of the screen.
        public override void OnUserInteraction()
        {
            base.OnUserInteraction();
            Helpers.ScreenTimeoutManager.OnUserInteraction();
        }
    }
}
