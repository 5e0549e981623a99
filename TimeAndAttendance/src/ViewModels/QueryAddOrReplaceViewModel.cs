/*
 * Asks whether the chosen jobs should replace the employee's current jobs or be added to them.
 * Init stores the pending SelectJobsRequest handed over by the previous page. Each button sets
 * AddToExisting on that same request object just before passing it to PerformSelectJobs, while
 * Cancel pops back without sending anything. A screen timeout returns to the logon page with a
 * status message.
 */
using System;

using Xamarin.Forms;

using TimeAndAttendance.Server;
using TimeAndAttendance.Views;

using TimeManagerWebClient.Models;

namespace TimeAndAttendance.ViewModels
{
    public class QueryAddOrReplaceViewModel : BaseActionViewModel
    {
        public class InitData
        {
            public SelectJobsRequest SelectJobsRequest { get; }

            public InitData(SelectJobsRequest sjrSelectJobsRequest)
            {
                SelectJobsRequest = sjrSelectJobsRequest;
            }
        }

        private ApiEmployee m_aeEmployee;
        public ApiEmployee Employee
        {
            get { return m_aeEmployee; }
            private set { m_aeEmployee = value; NotifyPropertyChanged(nameof(Employee)); }
        }

        public Command ReplaceExistingCommand { get; }
        public Command AddToExistingCommand { get; }
        public Command CancelCommand { get; }

        /// <summary>
        /// Set only by Init. Both action commands assume Init received InitData before a button is
        /// pressed.
        /// </summary>
        private SelectJobsRequest m_sjrSelectJobsRequest;

        public QueryAddOrReplaceViewModel()
        {
            ReplaceExistingCommand = new Command(DoReplaceExisting);
            AddToExistingCommand = new Command(DoAddToExisting);
            CancelCommand = new Command(DoCancel);
        }

        protected override void OnScreenTimeout()
        {
            // The Status object is what LogonViewModel.ReverseInit turns into its StatusText.
            AsRoot<LogonView>(new LogonViewModel.Status("Screen timed out."));
        }

        protected override void Init(object initData)
        {
            // Any other init data is ignored, so the request and employee stay null.
            if (initData is InitData id)
            {
                m_sjrSelectJobsRequest = id.SelectJobsRequest;
                Employee = id.SelectJobsRequest.Employee;
            }
        }

        private async void DoReplaceExisting()
        {
            try
            {
                // The flag is written on the shared request right before sending, so the button
                // pressed last decides the value.
                m_sjrSelectJobsRequest.AddToExisting = false;
                await PerformSelectJobs(m_sjrSelectJobsRequest);
            }
            catch (Exception ex)
            {
                // Errors from the job selection stay on this page as an alert, so the user can
                // choose again or cancel.
                await DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                SetLoadingComplete();
            }
        }

        private async void DoAddToExisting()
        {
            try
            {
                m_sjrSelectJobsRequest.AddToExisting = true;
                await PerformSelectJobs(m_sjrSelectJobsRequest);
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

        private async void DoCancel()
        {
            await PopPageAsync();
        }
    }
}
