/*
 * Copies the four saved settings into editable fields when it is created, and only DoSave writes
 * them back to AppSettings. Save and Cancel both then replace the navigation stack with a new
 * logon page. The employee filter button pushes its own page on top of this one.
 */
using Xamarin.Forms;

using TimeAndAttendance.Views;

namespace TimeAndAttendance.ViewModels
{
    /// <summary>
    /// Edits the device name, settings password and server connection, saved only on Accept. The
    /// employee filter is saved by its own page's Accept, and Cancel here keeps it.
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        /// <summary>
        /// The field initialisers read AppSettings once, at construction, so later changes to the
        /// stored values do not show here until a new view model is made.
        /// </summary>
        private string m_strDeviceName = AppSettings.DeviceName;
        public string DeviceName
        {
            get { return m_strDeviceName; }
            set { SetValue(ref m_strDeviceName, value); }
        }

        private string m_strSettingsPassword = AppSettings.SettingsPassword;
        public string SettingsPassword
        {
            get { return m_strSettingsPassword; }
            set { SetValue(ref m_strSettingsPassword, value); }
        }

        private string m_strApiUri = AppSettings.ApiUri;
        public string ApiUri
        {
            get { return m_strApiUri; }
            set { SetValue(ref m_strApiUri, value); }
        }

        private string m_strApiKey = AppSettings.ApiKey;
        public string ApiKey
        {
            get { return m_strApiKey; }
            set { SetValue(ref m_strApiKey, value); }
        }

        public Command EmployeeFilterCommand { get; }
        public Command CancelCommand { get; }
        public Command SaveCommand { get; }

        public SettingsViewModel()
        {
            EmployeeFilterCommand = new Command(DoEmployeeFilter);
            CancelCommand = new Command(DoCancel);
            SaveCommand = new Command(DoSave);
        }

        /// <summary>
        /// A timeout drops unsaved edits, since nothing is written before the logon page replaces
        /// this one.
        /// </summary>
        protected override void OnScreenTimeout()
        {
            AsRoot<LogonView>(new LogonViewModel.Status("Screen timed out."));
        }

        private async void DoEmployeeFilter()
        {
            await PushPageAsync<SettingsEmployeeFilterView>();
        }

        private void DoCancel()
        {
            AsRoot<LogonView>();
        }

        private void DoSave()
        {
            // The values are stored as typed; none is checked or trimmed here.
            AppSettings.DeviceName = DeviceName;
            AppSettings.SettingsPassword = SettingsPassword;
            AppSettings.ApiUri = ApiUri;
            AppSettings.ApiKey = ApiKey;

            AsRoot<LogonView>();
        }
    }
}
