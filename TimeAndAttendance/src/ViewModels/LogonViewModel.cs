/*
 * Runs the kiosk logon screen, where an employee logs on by typed code, by choosing from a list,
 * or by RFID tag. The constructor points the shared API client at the configured server, sets the
 * keyboard type and logo from AppSettings, and loads the employee list when the list mode is
 * active. Each logon path follows the same steps: show the busy indicator, refresh config from the
 * server, log on, set the screen timeout from the response, then push the action-select page.
 * Pages that return here pass data to ReverseInit, which either logs on with a scanned tag or
 * shows a status message and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.IO;
using System.Threading.Tasks;

using Xamarin.Forms;

using TimeManagerWebClient.Models;
using TimeManagerWebClient.Enums;
using TimeManagerWebClient.Responses;
using TimeManagerWebClient.Exceptions;

using TimeAndAttendance.Server;
using TimeAndAttendance.Helpers;
using TimeAndAttendance.Views;

namespace TimeAndAttendance.ViewModels
{
    public class LogonViewModel : BaseViewModel
    {
        /// <summary>
        /// Carries a message back to the logon page. Other view models send it when the screen
        /// times out, and ReverseInit copies StatusMessage into StatusText.
        /// </summary>
        public class Status
        {
            public string StatusMessage { get; }

            public Status(string strStatusMessage)
            {
                StatusMessage = strStatusMessage;
            }
        }

        private ImageSource m_isCompanyLogo;
        public ImageSource CompanyLogo
        {
            get { return m_isCompanyLogo; }
            set { m_isCompanyLogo = value; NotifyPropertyChanged(nameof(CompanyLogo)); }
        }

        /// <summary>
        /// Starts as Numeric; the constructor sets the real mode from AppSettings, and nothing else
        /// in this class changes it.
        /// </summary>
        private Keyboard m_kKeyboardMode = Keyboard.Numeric;
        public Keyboard KeyboardMode
        {
            get { return m_kKeyboardMode; }
            private set { m_kKeyboardMode = value; NotifyPropertyChanged(nameof(KeyboardMode)); }
        }

        private EmployeeSelectMethodEnum m_esmeEmployeeSelectMethod;
        public EmployeeSelectMethodEnum EmployeeSelectMethod
        {
            get { return m_esmeEmployeeSelectMethod; }
            private set { SetValue(ref m_esmeEmployeeSelectMethod, value); }
        }

        private string m_strEmployeeCode = string.Empty;
        public string EmployeeCode
        {
            get { return m_strEmployeeCode; }
            // LogonCommand re-checks its can-execute rule only when SetValue reports a change. The
            // logon button is enabled once a code is typed and disabled when the finally blocks
            // clear the code.
            set { if (SetValue(ref m_strEmployeeCode, value)) { LogonCommand.ChangeCanExecute(); } }
        }

        private ObservableCollection<ApiEmployee> m_ocEmployeeList;
        public ObservableCollection<ApiEmployee> EmployeeList
        {
            get { return m_ocEmployeeList; }
            private set { m_ocEmployeeList = value; NotifyPropertyChanged(nameof(EmployeeList)); }
        }

        /// <summary>
        /// The getter always returns null, so the list never keeps a highlighted row and picking
        /// the same employee twice still calls the setter. Each assignment starts a logon for the
        /// assigned employee.
        /// </summary>
        public ApiEmployee SelectedEmployee
        {
            get { return null; }
            set
            {
                NotifyPropertyChanged(nameof(SelectedEmployee));
                LogOnEmployee(value);
            }
        }

        private string m_strStatusText = string.Empty;
        public string StatusText
        {
            get { return m_strStatusText; }
            private set { SetValue(ref m_strStatusText, value); }
        }

        public Command SettingsCommand { get; }
        public Command LogonCommand { get; }
        public Command ScanTagCommand { get; }

        public LogonViewModel()
        {
            // These are set before anything else because MaybePopulateEmployees, called at the end
            // of the constructor, already talks to the server.
            Server.ServerInterface.Api.BaseUri = AppSettings.ApiUri;
            Server.ServerInterface.Api.ApiKey = AppSettings.ApiKey;

            KeyboardMode = AppSettings.EmployeeCodeIsAlphaNumeric ? Keyboard.Text : Keyboard.Numeric;
            EmployeeSelectMethod = AppSettings.EmployeeSelectMethod;

            SettingsCommand = new Command(DoSettings);
            // The code is read when the command runs, not when it is created. Logon is allowed
            // only while EmployeeCode is non-empty.
            LogonCommand = new Command(() => DoLogon(EmployeeCode), () => !string.IsNullOrEmpty(EmployeeCode));
            ScanTagCommand = new Command(DoScanTag);

            UpdateCompanyLogo();

            // This is async void, so the constructor returns before the list arrives; errors are
            // shown as an alert rather than thrown.
            MaybePopulateEmployees();
        }

        private void DoSettings()
        {
            // An empty or null password opens settings directly; otherwise the password page is
            // made the root first.
            if (string.IsNullOrEmpty(AppSettings.SettingsPassword))
            {
                AsRoot<SettingsView>();
            }
            else
            {
                AsRoot<SettingsPasswordView>();
            }
        }

        private async void MaybePopulateEmployees()
        {
            // In any other select method this does nothing and the current EmployeeList is left as
            // it is.
            if (EmployeeSelectMethod == EmployeeSelectMethodEnum.EmployeeList)
            {
                try
                {
                    SetLoadingRunning("Loading employees...");

                    // Cleared before the request so stale employees cannot be tapped while the new
                    // list loads or if loading fails.
                    EmployeeList = null;

                    List<ApiEmployee> lstEmployees = await Server.ServerInterface.Api.EmployeesGetAllAsync();
                    lstEmployees = Filters.FilterEmployees(lstEmployees);

                    lstEmployees.Sort
                    (
                        (ApiEmployee l, ApiEmployee r) =>
                        {
                            // CompareTo on FullName; a null FullName on the left-hand side
                            // would throw and end up in the alert below.
                            return l.FullName.CompareTo(r.FullName);
                        }
                    );

                    // The sorted list is wrapped in a new collection and assigned in one step, so
                    // the view rebinds once.
                    EmployeeList = new ObservableCollection<ApiEmployee>(lstEmployees);
                }
                catch (Exception ex)
                {
                    await DisplayAlertAsync("Error", ex.Message, "OK");
                }
                finally
                {
                    SetLoadingComplete();
                }
            }
        }

        /// <summary>
        /// Same steps as DoLogon and DoLogonRfid, except the server is asked by employee ID. Any
        /// failure, including in UpdateConfig, ends in an alert, and the page stays here.
        /// </summary>
        private async void LogOnEmployee(ApiEmployee aeEmployee)
        {
            try
            {
                SetLoadingRunning("Logging on...");

                await UpdateConfig();

                ActionLogOnResponse alorResponse = await Server.ServerInterface.Api.EmployeeLogOnByIDAsync(aeEmployee.ID);

                // For example, a ScreenTimeoutMs of 30000 gives an expiry of 30 seconds.
                ScreenTimeoutManager.Expiry = TimeSpan.FromMilliseconds(alorResponse.ScreenTimeoutMs);

                await PushPageAsync<ActionSelectView>(alorResponse);
            }
            catch (NotFoundException ex)
            {
                // SetLoadingComplete runs in finally after this delay, so the busy indicator stays
                // up for the full 5 seconds before the alert.
                await Task.Delay(5000);
                await DisplayAlertAsync("Error", ex.Message, "OK");
            }
            catch (Exception ex)
            {
                await DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                SetLoadingComplete();

                // This runs after success and failure alike. The EmployeeCode setter also disables
                // LogonCommand again.
                EmployeeCode = string.Empty;
            }
        }

        /// <summary>
        /// The code comes from the LogonCommand lambda, which passes EmployeeCode as it is when the
        /// button is pressed.
        /// </summary>
        private async void DoLogon(string strEmployeeCode)
        {
            try
            {
                SetLoadingRunning("Logging on...");

                await UpdateConfig();

                ActionLogOnResponse alorResponse = await Server.ServerInterface.Api.EmployeeLogOnByCodeAsync(strEmployeeCode);

                ScreenTimeoutManager.Expiry = TimeSpan.FromMilliseconds(alorResponse.ScreenTimeoutMs);

                await PushPageAsync<ActionSelectView>(alorResponse);
            }
            catch (NotFoundException ex)
            {
                await Task.Delay(5000);
                await DisplayAlertAsync("Error", ex.Message, "OK");
            }
            catch (Exception ex)
            {
                await DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                SetLoadingComplete();

                EmployeeCode = string.Empty;
            }
        }

        private async void DoScanTag()
        {
            // The scanner page returns its result through ReverseInit as TagScanData.
            await PushPageAsync<TagScannerView>();
        }

        /// <summary>
        /// Handles data from a page that returns here. A scanned tag starts an RFID logon, a Status
        /// shows its message, and every other case, null included, only reloads the employee list.
        /// </summary>
        protected override void ReverseInit(object returnedData)
        {
            if (returnedData is TagScannerViewModel.TagScanData tsd)
            {
                DoLogonRfid(tsd.TagID);
            }
            else if (returnedData is LogonViewModel.Status sr)
            {
                StatusText = sr.StatusMessage;

                // The list is reloaded because UpdateConfig may have switched the select method
                // during the last logon.
                MaybePopulateEmployees();
            }
            else
            {
                MaybePopulateEmployees();
            }
        }

        private async void DoLogonRfid(string strRfid)
        {
            try
            {
                SetLoadingRunning("Logging on...");

                await UpdateConfig();

                ActionLogOnResponse alorResponse = await Server.ServerInterface.Api.EmployeeLogOnByRfidAsync(strRfid);

                ScreenTimeoutManager.Expiry = TimeSpan.FromMilliseconds(alorResponse.ScreenTimeoutMs);

                await PushPageAsync<ActionSelectView>(alorResponse);
            }
            catch (NotFoundException ex)
            {
                //  We got back a not found when trying to scan RFID. Some
                //  RFID scanners bounce back and forth between two tags so 
                //  as not to hammer the server. Avoid that by waiting 5s before
                //  showing feedback to the user.
                await Task.Delay(5000);
                await DisplayAlertAsync("Error", ex.Message, "OK");
            }
            catch (Exception ex)
            {
                await DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                SetLoadingComplete();

                EmployeeCode = string.Empty;
            }
        }

        /// <summary>
        /// Copies server config into AppSettings before every logon. The select method is also
        /// written to the bound property, so the next MaybePopulateEmployees follows it. The
        /// keyboard mode and logo are read only in the constructor and are not refreshed here.
        /// </summary>
        private async Task UpdateConfig()
        {
            ApiConfig acConfig = await Server.ServerInterface.Api.ConfigGetAsync();

            AppSettings.BrandingMode = acConfig.Branding;
            AppSettings.EmployeeCodeIsAlphaNumeric = acConfig.EmployeeCodeIsAlphaNumeric;
            AppSettings.EmployeeSelectMethod = acConfig.EmployeeSelectMethod;

            // If the server sends null labels, these fixed defaults are stored instead.
            AppSettings.GoOnSiteText = acConfig.GoOnSiteText ?? "Go On-Site";
            AppSettings.GoOffSiteText = acConfig.GoOffSiteText ?? "Go Off-Site";

            EmployeeSelectMethod = acConfig.EmployeeSelectMethod;
        }

        private void UpdateCompanyLogo()
        {
            byte[] abytImage = null;

            // Branding values with no case here leave abytImage null, so CompanyLogo keeps its
            // earlier value.
            switch (AppSettings.BrandingMode)
            {
                case AppBrandingEnum.Cyrofen:
                    abytImage = ReadResource("TimeAndAttendance.CompanyLogos.CyrofenMobile.png");
                    break;
                case AppBrandingEnum.NorriVel:
                    abytImage = ReadResource("TimeAndAttendance.CompanyLogos.GartatiaWindowsMobile.png");
                    break;
            }

            if (abytImage != null)
            {
                // The factory opens a new MemoryStream over the same bytes each time the image is
                // loaded, so the image can be read more than once.
                CompanyLogo = ImageSource.FromStream(() => new MemoryStream(abytImage));
            }
        }

        /// <summary>
        /// Returns the named embedded resource from this assembly as bytes, or null when no
        /// resource has that name.
        /// </summary>
        private byte[] ReadResource(string strResource)
        {
            Assembly asmAssembly = GetType().GetTypeInfo().Assembly;
            byte[] abytResult = null;

            using (Stream stmResource = asmAssembly.GetManifestResourceStream(strResource))
            {
                if (stmResource != null)
                {
                    //  We know how long it is!
                    abytResult = new byte[stmResource.Length];

                    stmResource.Read(abytResult, 0, abytResult.Length);
                }
            }

            return abytResult;
        }
    }
}
