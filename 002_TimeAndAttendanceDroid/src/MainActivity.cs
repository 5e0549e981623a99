using Android.App;
using Android.Content;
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

            Forms.Init(this, savedInstanceState);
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
    }
}
