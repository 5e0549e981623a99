using System.Threading.Tasks;

using Xamarin.Forms;

using TimeAndAttendance.Views;

namespace TimeAndAttendance.ViewModels
{
    /// <summary>
    /// Guards the settings page: the right password opens it, a wrong one shakes this page.
    /// </summary>
    public class SettingsPasswordViewModel : BaseViewModel
    {
        private string m_strPassword = string.Empty;
        public string Password
        {
            get { return m_strPassword; }
            set { SetValue(ref m_strPassword, value); }
        }

        private bool m_blnScreenEnabled = true;
        public bool ScreenEnabled
        {
            get { return m_blnScreenEnabled; }
            private set { SetValue(ref m_blnScreenEnabled, value); }
        }

        public Command EnterCommand { get; }

        public SettingsPasswordViewModel()
        {
            EnterCommand = new Command(DoEnter);
        }

        protected override void OnScreenTimeout()
        {
            AsRoot<LogonView>(new LogonViewModel.Status("Screen timed out."));
        }

        private async void DoEnter()
        {
            if (Password == AppSettings.SettingsPassword)
            {
                AsRoot<SettingsView>();
            }
            else
            {
                // the entry stays disabled while the page shakes, then starts again empty
                ScreenEnabled = false;
                MessagingCenter.Send(this, "ShakeScreen");
                await Task.Delay(300);
                Password = string.Empty;
                ScreenEnabled = true;
            }
        }
    }
}
