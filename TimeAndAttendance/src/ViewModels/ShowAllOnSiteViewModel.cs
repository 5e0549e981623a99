/*
 * Loads the employees the server reports as on site into a bindable list, and lets the user pick
 * one and send that employee off site. Init takes an InitData, copies the viewing employee and the
 * permission flag, then starts PopulateData. After each off-site request PopulateData runs again,
 * so the list follows the server's state. LogOffCommand can run only while an employee is selected
 * and the flag is set, and the SelectedEmployee setter makes it check that condition again. A
 * screen timeout makes the logon view the root with a timed-out status, and Close pops this page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;

using TimeManagerWebClient.Models;

using TimeAndAttendance.Server;
using TimeAndAttendance.Views;

namespace TimeAndAttendance.ViewModels
{
    /// <summary>
    /// Lists who is on site; a supervisor allowed to can take the selected employee off site.
    /// </summary>
    public class ShowAllOnSiteViewModel : BaseViewModel
    {
        /// <summary>
        /// Passed to Init by the page that opens this one; any other init object leaves the
        /// properties unset and loads nothing.
        /// </summary>
        public class InitData
        {
            public ApiEmployee Employee { get; }
            public bool CanOnSiteLogOff { get; }

            public InitData(ApiEmployee aeEmployee, bool blnCanOnSiteLogOff)
            {
                Employee = aeEmployee;
                CanOnSiteLogOff = blnCanOnSiteLogOff;
            }
        }

        private ApiEmployee m_aeEmployee;
        public ApiEmployee Employee
        {
            get { return m_aeEmployee; }
            private set { SetValue(ref m_aeEmployee, value); }
        }

        private ObservableCollection<ApiEmployee> m_ocEmployeesOnSite;
        public ObservableCollection<ApiEmployee> EmployeesOnSite
        {
            get { return m_ocEmployeesOnSite; }
            private set { SetValue(ref m_ocEmployeesOnSite, value); }
        }

        private ApiEmployee m_aeSelectedEmployee;
        public ApiEmployee SelectedEmployee
        {
            get { return m_aeSelectedEmployee; }
            // ChangeCanExecute makes bound controls re-check LogOffCommand's condition; without it
            // the log-off button would keep the enabled state it had before the selection changed.
            set { SetValue(ref m_aeSelectedEmployee, value); LogOffCommand.ChangeCanExecute(); }
        }

        /// <summary>
        /// Set once from InitData; because the property has no ChangeCanExecute call, it must be
        /// set before a selection can make the command runnable, which Init does by setting it
        /// ahead of PopulateData.
        /// </summary>
        private bool m_blnCanOnSiteLogOff;
        public bool CanOnSiteLogOff
        {
            get { return m_blnCanOnSiteLogOff; }
            private set { SetValue(ref m_blnCanOnSiteLogOff, value); }
        }

        public Command LogOffCommand { get; }
        public Command CloseCommand { get; }

        public ShowAllOnSiteViewModel()
        {
            LogOffCommand = new Command(DoLogOff, () => SelectedEmployee != null && CanOnSiteLogOff);
            CloseCommand = new Command(DoClose);
        }

        protected override void OnScreenTimeout()
        {
            AsRoot<LogonView>(new LogonViewModel.Status("Screen timed out."));
        }

        protected override void Init(object initData)
        {
            if (initData is InitData id)
            {
                Employee = id.Employee;
                CanOnSiteLogOff = id.CanOnSiteLogOff;

                PopulateData();
            }
        }

        private async void PopulateData()
        {
            try
            {
                SetLoadingRunning("Loading employees...");

                // Clearing the selection first disables LogOffCommand while the list is fetched,
                // so it can't act on an employee from the old list.
                SelectedEmployee = null;
                List<ApiEmployee> lstEmployees = await ServerInterface.Api.EmployeesGetOnSiteAsync();
                // A new collection replaces the old one, so the property's change notification is
                // what makes the bound list refresh.
                EmployeesOnSite = new ObservableCollection<ApiEmployee>(lstEmployees);
            }
            catch (Exception ex)
            {
                // On failure the previous list stays, but the selection has already been cleared.
                await DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                SetLoadingComplete();
            }
        }

        private async void DoLogOff()
        {
            try
            {
                SetLoadingRunning("Going Off-Site...");

                // The device name is sent with the employee's ID, and the two nulls are latitude
                // and longitude, so no position goes with this off-site action.
                await ServerInterface.Api.ActionGoOffSite(AppSettings.DeviceName, SelectedEmployee.ID, null, null);
            }
            catch (Exception ex)
            {
                await DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                SetLoadingComplete();
            }

            // Runs whether or not the request failed, so the list is fetched again and the
            // selection is cleared either way.
            PopulateData();
        }

        private async void DoClose()
        {
            await PopPageAsync();
        }
    }
}
