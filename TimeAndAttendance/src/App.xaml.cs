using TimeAndAttendance.Server;
using TimeAndAttendance.Views;
using Xamarin.Forms;
using TimeAndAttendance.Helpers;

namespace TimeAndAttendance
{
    public partial class App : Application
    {
        public App()
        {
            // Loads the colours, styles and overlay template from App.xaml before the first page
            // is created below.
            InitializeComponent();

            // this is required otherwise goto maint page after logon causes a crash
            if (Application.Current.Resources == null)       
                Application.Current.Resources = new ResourceDictionary();
            
            NfcScanner.Init(); // do once in app constructor
            ServerInterface.Init(); // must be before nav.init so active check can be done
            ScreenTimeoutManager.Init(); // makes sure when on keypad screen disables sleep mode
            // Setup opens if any one of the device name, server address or key is null or empty.
            // Logon is reached only when all three are set.
            if (string.IsNullOrEmpty(AppSettings.DeviceName) || string.IsNullOrEmpty(AppSettings.ApiUri) || string.IsNullOrEmpty(AppSettings.ApiKey))
                NavService.Init<InitialSetupView>(); // first page to load - initial setup if setup not done
            else
                NavService.Init<LogonView>(); // first page to load

        }
    }
}
