/*
 * Backs the page where a logged-on employee picks a time-and-attendance action. Init stores the
 * log-on response and its employee. The LogOnResponse setter then raises change notices for the
 * derived Can* properties and re-queries the canExecute of each command except Cancel, so the
 * buttons follow the flags the response carries. Each handler either pushes a follow-up page with
 * the employee and response data, or calls a Perform* method from BaseActionViewModel inside
 * try/catch, showing any exception's message in an alert and calling SetLoadingComplete in
 * finally. A screen timeout or Cancel hands control back to LogonView.
 */
using System;
using TimeAndAttendance.Server;
using TimeAndAttendance.Views;
using TimeManagerWebClient.Exceptions;
using TimeManagerWebClient.Models;
using TimeManagerWebClient.Responses;
using Xamarin.Forms;

namespace TimeAndAttendance.ViewModels
{
    public class ActionSelectViewModel : BaseActionViewModel
    {
        /// <summary>
        /// Holds the response given to Init. It is null until then, and that null case is what
        /// every null-coalescing default in this class covers.
        /// </summary>
        ActionLogOnResponse m_alorLogOnResponse;
        public ActionLogOnResponse LogOnResponse
        {
            get { return m_alorLogOnResponse; }
            private set
            {
                m_alorLogOnResponse = value;
                NotifyPropertyChanged("LogOnResponse");

                // CanDoOther, CanViewAllOnSite and CanEvacuate are computed from the response and
                // have no setters, so they only refresh through these explicit notices when the
                // response changes.
                NotifyPropertyChanged("CanDoOther");
                NotifyPropertyChanged("CanViewAllOnSite");
                NotifyPropertyChanged("CanEvacuate");
                // Cancel is not refreshed here, as it has no condition.
                this.ViewNotificationsCommand.ChangeCanExecute();
                this.SelectActionStartShiftCommand.ChangeCanExecute();
                this.SelectActionEndShiftCommand.ChangeCanExecute();
                this.SelectActionStartBreakCommand.ChangeCanExecute();
                this.SelectActionEndBreakCommand.ChangeCanExecute();
                this.SelectActionSelectJobCommand.ChangeCanExecute();
                this.SelectActionMarkAbsentCommand.ChangeCanExecute();
                this.SelectActionBookLeaveCommand.ChangeCanExecute();
                this.SelectActionGoOnSiteCommand.ChangeCanExecute();
                this.SelectActionGoOffSiteCommand.ChangeCanExecute();
                this.SelectActionViewAllOnSiteCommand.ChangeCanExecute();
                this.SelectActionEvacuateCommand.ChangeCanExecute();
            }
        }

        ApiEmployee m_aeEmployee;
        public ApiEmployee Employee
        {
            get { return m_aeEmployee; }
            private set
            {
                m_aeEmployee = value;
                NotifyPropertyChanged("Employee");
            }
        }

        /// <summary>
        /// Badge count of announcements; it is set in OnAppearing, not in Init.
        /// </summary>
        int m_intNotificationCount;
        public int NotificationCount
        {
            get { return m_intNotificationCount; }
            private set { SetValue(ref m_intNotificationCount, value); }
        }

        /// <summary>
        /// True when either on-site flag is set. For example, CanViewAllOnSite false and
        /// CanEvacuate true gives true, and a null response gives false.
        /// </summary>
        public bool CanDoOther
        {
            get
            {
                return (this.LogOnResponse?.CanViewAllOnSite ?? false) || (this.LogOnResponse?.CanEvacuate ?? false);
            }
        }

        public bool CanViewAllOnSite
        {
            get { return this.LogOnResponse?.CanViewAllOnSite ?? false; }
        }

        public bool CanEvacuate
        {
            get { return this.LogOnResponse?.CanEvacuate ?? false; }
        }

        /// <summary>
        /// Falls back to the literal only when the setting is null; an empty string is returned as
        /// is, because ?? replaces only null.
        /// </summary>
        public string GoOnSiteText
        {
            get { return AppSettings.GoOnSiteText ?? "Go On-Site"; }
        }

        public string GoOffSiteText
        {
            get { return AppSettings.GoOffSiteText ?? "Go Off-Site"; }
        }

        public Command ViewNotificationsCommand { get; private set; }
        public Command SelectActionStartShiftCommand { get; private set; }
        public Command SelectActionEndShiftCommand { get; private set; }
        public Command SelectActionStartBreakCommand { get; private set; }
        public Command SelectActionEndBreakCommand { get; private set; }
        public Command SelectActionSelectJobCommand { get; private set; }
        public Command SelectActionMarkAbsentCommand { get; private set; }
        public Command SelectActionBookLeaveCommand { get; private set; }
        public Command SelectActionGoOnSiteCommand { get; private set; }
        public Command SelectActionGoOffSiteCommand { get; private set; }
        public Command SelectActionViewAllOnSiteCommand { get; private set; }
        public Command SelectActionEvacuateCommand { get; private set; }
        public Command SelectActionCancelCommand { get; private set; }

        /// <summary>
        /// Reads each command's canExecute from the response. Before a response is set, the shift,
        /// break, job, absent, leave and site commands default to enabled (?? true). ViewAllOnSite
        /// and Evacuate default to disabled (?? false), and notifications need a count above zero.
        /// </summary>
        public ActionSelectViewModel()
        {
            this.ViewNotificationsCommand = new Command(this.DoViewNotifications, () => (this.LogOnResponse?.Announcements.Count ?? 0) > 0);
            this.SelectActionStartShiftCommand = new Command(this.DoSelectActionStartShift, () => this.LogOnResponse?.CanStartShift ?? true);
            this.SelectActionEndShiftCommand = new Command(this.DoSelectActionEndShift, () => this.LogOnResponse?.CanEndShift ?? true);
            this.SelectActionStartBreakCommand = new Command(this.DoSelectActionStartBreak, () => this.LogOnResponse?.CanStartBreak ?? true);
            this.SelectActionEndBreakCommand = new Command(this.DoSelectActionEndBreak, () => this.LogOnResponse?.CanEndBreak ?? true);
            this.SelectActionSelectJobCommand = new Command(this.DoSelectActionSelectJob, () => this.LogOnResponse?.CanSelectJob ?? true);
            this.SelectActionMarkAbsentCommand = new Command(this.DoSelectActionMarkAbsent, () => this.LogOnResponse?.CanMarkAbsent ?? true);
            this.SelectActionBookLeaveCommand = new Command(this.DoSelectActionBookLeave, () => this.LogOnResponse?.CanRequestLeave ?? true);
            this.SelectActionGoOnSiteCommand = new Command(this.DoSelectActionGoOnSite, () => this.LogOnResponse?.CanGoOnSite ?? true);
            this.SelectActionGoOffSiteCommand = new Command(this.DoSelectActionGoOffSite, () => this.LogOnResponse?.CanGoOffSite ?? true);
            this.SelectActionViewAllOnSiteCommand = new Command(this.DoSelectActionViewAllOnSite, () => this.LogOnResponse?.CanViewAllOnSite ?? false);
            this.SelectActionEvacuateCommand = new Command(this.DoSelectActionEvacuate, () => this.LogOnResponse?.CanEvacuate ?? false);
            // Cancel is built without a canExecute, so it is always enabled.
            this.SelectActionCancelCommand = new Command(this.DoSelectActionCancel);
        }

        /// <summary>
        /// A timeout goes back to LogonView with a status message rather than leaving the
        /// employee's action list open.
        /// </summary>
        protected override void OnScreenTimeout()
        {
            this.AsRoot<LogonView>(new LogonViewModel.Status("Screen timed out."));
        }

        protected override void Init(object initData)
        {
            // Only an ActionLogOnResponse is taken. Any other initData leaves LogOnResponse and
            // Employee unchanged, though base.Init still receives it.
            if (initData is ActionLogOnResponse alorLogOnResponse)
            {
                this.LogOnResponse = alorLogOnResponse;
                // Employee is read from the response once here, so the handlers can pass it
                // straight to requests and pages.
                this.Employee = alorLogOnResponse.Employee;
            }

            base.Init(initData);
        }

        public override void OnAppearing()
        {
            // Init runs before the page first shows, and deleted announcements leave the
            // response's list, so the count is taken from it each time the page shows.
            if (this.LogOnResponse != null)
                this.NotificationCount = this.LogOnResponse.Announcements.Count;

            base.OnAppearing();
        }

        /// <summary>
        /// Pushes the announcement picker with the response's own Announcements list, the same list
        /// OnAppearing counts.
        /// </summary>
        async void DoViewNotifications()
        {
            // If we have at least one nofitication, view it.
            if (this.LogOnResponse.Announcements.Count > 0)
                await this.PushPageAsync<SelectAnnouncementView>(new SelectAnnouncementViewModel.InitData(this.Employee, this.LogOnResponse.Announcements));
        }

        async void DoSelectActionStartShift()
        {
            try
            {
                // Sends the request with no department. PerformStartShift sets its own loading
                // message, and when the server asks for a department it pushes a picker holding
                // this request.
                await this.PerformStartShift(new StartShiftRequest(this.Employee));
            }
            catch (Exception excException)
            {
                // A failure from the request, the GPS lookup or the server call ends here, and its
                // message is shown unchanged.
                await this.DisplayAlertAsync("Error", excException.Message, "OK");
            }
            finally
            {
                // Runs after success, failure or a pushed page alike, so the loading state set by
                // the Perform* method is cleared in every case.
                this.SetLoadingComplete();
            }
        }

        async void DoSelectActionEndShift()
        {
            try
            {
                this.SetLoadingRunning("Ending shift...");
                await this.PerformEndShift(new EndShiftRequest(this.Employee));
            }
            catch (Exception excException)
            {
                await this.DisplayAlertAsync("Error", excException.Message, "OK");
            }
            finally
            {
                this.SetLoadingComplete();
            }
        }

        async void DoSelectActionStartBreak()
        {
            try
            {
                // Break start and end take only the employee, and PerformStartBreak treats a call
                // that returns without an exception as success.
                await this.PerformStartBreak(this.Employee);
            }
            catch (Exception excException)
            {
                await this.DisplayAlertAsync("Error", excException.Message, "OK");
            }
            finally
            {
                this.SetLoadingComplete();
            }
        }

        async void DoSelectActionEndBreak()
        {
            try {
                await this.PerformEndBreak(this.Employee);
            }
            catch (Exception excException)
            {
                await this.DisplayAlertAsync("Error", excException.Message, "OK");
            }
            finally
            {
                this.SetLoadingComplete();
            }
        }

        async void DoSelectActionSelectJob()
        {
            // Chooses the job page by JobSelectMethod; any value other than the three listed
            // pushes nothing. SelectJobOnly and SelectJobAndCostCode share one page, which
            // receives the method and EnableMultiJob.
            switch (this.LogOnResponse.JobSelectMethod)
            {
                case TimeManagerWebClient.Enums.JobSelectMethodEnum.SelectJobOnly:
                case TimeManagerWebClient.Enums.JobSelectMethodEnum.SelectJobAndCostCode:
                    await this.PushPageAsync<SelectJobsView>(new SelectJobsViewModel.InitData(this.Employee, this.LogOnResponse.JobSelectMethod, this.LogOnResponse.EnableMultiJob));
                    break;
                // CaldevanMode passes the whole response rather than single fields.
                case TimeManagerWebClient.Enums.JobSelectMethodEnum.CaldevanMode:
                    await this.PushPageAsync<SelectJobsCaldevanJobTypeView>(new SelectJobsCaldevanJobTypeViewModel.InitData(this.Employee, this.LogOnResponse));
                    break;
            }
        }

        async void DoSelectActionMarkAbsent()
        {
            try
            {
                // When the request's AbsentType is null, PerformMarkAbsent pushes an absent-type
                // picker instead of calling the server.
                await this.PerformMarkAbsent(new MarkAbsentRequest(this.Employee));
            }
            catch (Exception excException)
            {
                await this.DisplayAlertAsync("Error", excException.Message, "OK");
            }
            finally
            {
                this.SetLoadingComplete();
            }
        }

        async void DoSelectActionBookLeave()
        {
            // RequireOverseasForm from the response is passed on to the leave page.
            await this.PushPageAsync<BookLeaveView>(new BookLeaveViewModel.InitData(this.Employee, this.LogOnResponse.RequireOverseasForm));
        }

        async void DoSelectActionGoOnSite()
        {
            try
            {
                await this.PerformGoOnSite(this.Employee);
            }
            catch (Exception excException)
            {
                await this.DisplayAlertAsync("Error", excException.Message, "OK");
            }
            finally
            {
                this.SetLoadingComplete();
            }
        }

        async void DoSelectActionGoOffSite()
        {
            try
            {
                await this.PerformGoOffSite(this.Employee);
            }
            catch (Exception excException)
            {
                await this.DisplayAlertAsync("Error", excException.Message, "OK");
            }
            finally
            {
                this.SetLoadingComplete();
            }
        }

        async void DoSelectActionViewAllOnSite()
        {
            // CanOnSiteLogOff falls back to false when no response is set.
            await this.PushPageAsync<ShowAllOnSiteView>(new ShowAllOnSiteViewModel.InitData(this.Employee, this.LogOnResponse?.CanOnSiteLogOff ?? false));
        }

        async void DoSelectActionEvacuate()
        {
            await this.PushPageAsync<EvacuationView>(new EvacuationViewModel.InitData(this.Employee));
        }

        void DoSelectActionCancel()
        {
            // Cancel returns to LogonView without a status message.
            this.AsRoot<LogonView>();
        }
    }
}
