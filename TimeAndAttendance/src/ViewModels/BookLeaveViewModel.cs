/*
 * Backs the leave-request form. It loads the selectable absence types from the server, holds the
 * dates, description, overseas answers and attached documents the user enters, and submits them as
 * one ApiLeave. Init must supply an InitData before submission, because DoAccept reads the
 * employee's ID. Documents come back from BookLeaveSelectDocumentViewModel through ReverseInit
 * after AddDocumentCommand pushes that page. AcceptCommand is enabled only while its three
 * conditions hold, and each setter that affects them re-evaluates it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using TimeAndAttendance.Extensions;
using TimeAndAttendance.Helpers;
using TimeAndAttendance.Models;
using TimeAndAttendance.Server;
using TimeManagerWebClient.Models;
using Xamarin.Forms;

namespace TimeAndAttendance.ViewModels
{
    public class BookLeaveViewModel : BaseViewModel
    {
        /// <summary>
        /// Defaults to today from 08:00 to 17:00 (the end field below follows the same rule), so a
        /// fresh form already passes the start-before-end check.
        /// </summary>
        private DateTime m_dtStartDateTime = DateTime.Now.Date + TimeSpan.FromHours(8);
        private DateTime m_dtEndDateTime = DateTime.Now.Date + TimeSpan.FromHours(17);
        private ApiEmployee m_aeEmployee;
        private ObservableCollection<ApiAbsentType> m_ocAbsentTypes;
        private ApiAbsentType m_aatSelectedAbsentType;
        /// <summary>
        /// Taken from the employee's LeaveHours in Init. It is not copied into the ApiLeave that
        /// DoAccept builds.
        /// </summary>
        private decimal m_decEntitlement;
        private string m_strDescription = string.Empty;
        private bool m_blnIsAllDay;
        private bool m_blnShowOverseasForm;
        private bool m_blnGoingOverseas;
        private string m_strGoingOverseasLocation = string.Empty;
        private bool m_blnComingFromOverseas;
        private string m_strComingFromOverseasLocation = string.Empty;
        /// <summary>
        /// Created once and never replaced, so Documents can expose it without a change
        /// notification. ReverseInit adds to it and DoDeleteDocument removes from it.
        /// </summary>
        private ObservableCollection<LeaveDocument> m_ocDocuments = new ObservableCollection<LeaveDocument>();


        public ApiEmployee Employee
        {
            get => this.m_aeEmployee;
            private set
            {
                this.m_aeEmployee = value;
                this.NotifyPropertyChanged(nameof(this.Employee));
            }
        }

        public ObservableCollection<ApiAbsentType> AbsentTypes
        {
            get => this.m_ocAbsentTypes;
            private set
            {
                this.m_ocAbsentTypes = value;
                this.NotifyPropertyChanged(nameof(this.AbsentTypes));
            }
        }

        public ApiAbsentType SelectedAbsentType
        {
            get => this.m_aatSelectedAbsentType;
            // Unlike the SetValue-based setters, this one notifies and re-checks AcceptCommand
            // even when the same type is set again.
            set
            {
                this.m_aatSelectedAbsentType = value;
                this.NotifyPropertyChanged(nameof(this.SelectedAbsentType));
                this.AcceptCommand.ChangeCanExecute();
            }
        }

        public decimal Entitlement
        {
            get => this.m_decEntitlement;
            private set => this.SetValue(ref this.m_decEntitlement, value);
        }

        public DateTime StartDateTime
        {
            get => this.m_dtStartDateTime;
            set
            {
                // StartDate and StartTime are computed from this value, so their bindings must
                // hear of each real change. AcceptCommand re-checks the start-before-end rule at
                // the same time.
                if (this.SetValue(ref this.m_dtStartDateTime, value))
                {
                    this.NotifyPropertyChanged(nameof(this.StartDate));
                    this.NotifyPropertyChanged(nameof(this.StartTime));
                    this.AcceptCommand.ChangeCanExecute();
                }
            }
        }

        public DateTime StartDate
        {
            get => this.StartDateTime.Date;
            // Replaces the day but keeps the time, so a start at 08:00 moved to another day is
            // still at 08:00. Going through StartDateTime gives the same notifications and
            // re-check.
            set => this.StartDateTime = value.Date + this.m_dtStartDateTime.TimeOfDay;
        }

        public TimeSpan StartTime
        {
            get => this.m_dtStartDateTime.TimeOfDay;
            // Replaces the time but keeps the day: setting 13:30 on a start at 08:00 moves it to
            // 13:30 on the same day.
            set => this.StartDateTime = this.m_dtStartDateTime.Date + value;
        }

        public DateTime EndDateTime
        {
            get => this.m_dtEndDateTime;
            set
            {
                if (this.SetValue(ref this.m_dtEndDateTime, value))
                {
                    this.NotifyPropertyChanged(nameof(this.EndDate));
                    this.NotifyPropertyChanged(nameof(this.EndTime));
                    this.AcceptCommand.ChangeCanExecute();
                }
            }
        }

        public DateTime EndDate
        {
            get => this.EndDateTime.Date;
            // Mirrors StartDate and StartTime; both parts go through EndDateTime so EndDate,
            // EndTime and AcceptCommand stay in step.
            set => this.EndDateTime = value.Date + this.EndDateTime.TimeOfDay;
        }

        public TimeSpan EndTime
        {
            get => this.EndDateTime.TimeOfDay;
            set => this.EndDateTime = this.EndDateTime.Date + value;
        }

        public string Description
        {
            get => this.m_strDescription;
            set
            {
                if (this.SetValue(ref this.m_strDescription, value))
                {
                    this.AcceptCommand.ChangeCanExecute();
                }
            }
        }

        public bool IsAllDay
        {
            get => this.m_blnIsAllDay;
            set => this.SetValue(ref this.m_blnIsAllDay, value);
        }

        /// <summary>
        /// Set only in Init, from InitData.RequireOverseasForm.
        /// </summary>
        public bool ShowOverseasForm
        {
            get => this.m_blnShowOverseasForm;
            private set => this.SetValue(ref this.m_blnShowOverseasForm, value);
        }

        public bool GoingOverseas
        {
            get => this.m_blnGoingOverseas;
            set
            {
                // Going and coming are kept exclusive, so turning this on turns ComingFromOverseas
                // off. This cannot loop, because that setter only clears this flag when it is
                // itself turned on. Example: with coming true, setting going to true leaves going
                // true and coming false, and both Show properties are re-notified.
                if (this.SetValue(ref this.m_blnGoingOverseas, value))
                {
                    if (this.m_blnGoingOverseas)
                    {
                        this.ComingFromOverseas = false;
                    }

                    this.NotifyPropertyChanged(nameof(this.ShowGoingOverseasEntry));
                    this.NotifyPropertyChanged(nameof(this.ShowComingFromOverseasEntry));
                }
            }
        }

        public string GoingOverseasLocation
        {
            get => this.m_strGoingOverseasLocation;
            set => this.SetValue(ref this.m_strGoingOverseasLocation, value);
        }

        public bool ComingFromOverseas
        {
            get => this.m_blnComingFromOverseas;
            set
            {
                if (this.SetValue(ref this.m_blnComingFromOverseas, value))
                {
                    if (this.m_blnComingFromOverseas)
                    {
                        this.GoingOverseas = false;
                    }

                    this.NotifyPropertyChanged(nameof(this.ShowGoingOverseasEntry));
                    this.NotifyPropertyChanged(nameof(this.ShowComingFromOverseasEntry));
                }
            }
        }

        public string ComingFromOverseasLocation
        {
            get => this.m_strComingFromOverseasLocation;
            set => this.SetValue(ref this.m_strComingFromOverseasLocation, value);
        }

        public bool ShowGoingOverseasEntry => this.m_blnGoingOverseas;
        /// <summary>
        /// Because the two flags are exclusive, at most one location entry shows at a time.
        /// </summary>
        public bool ShowComingFromOverseasEntry => !this.m_blnGoingOverseas && this.m_blnComingFromOverseas;

        public ObservableCollection<LeaveDocument> Documents => this.m_ocDocuments;

        public Command AddDocumentCommand { get; }
        public Command<LeaveDocument> DeleteDocumentCommand { get; }
        public Command AcceptCommand { get; }
        public Command CancelCommand { get; }


        public BookLeaveViewModel()
        {
            this.AddDocumentCommand = new Command(this.DoAddDocument);
            this.DeleteDocumentCommand = new Command<LeaveDocument>(this.DoDeleteDocument);
            // Enabled only when StartDateTime is strictly before EndDateTime, Description is
            // non-empty and a type is chosen. A start and end that are both 08:00 on the same day
            // keep it disabled.
            this.AcceptCommand = new Command(this.DoAccept, () => this.StartDateTime < this.EndDateTime && !string.IsNullOrEmpty(this.Description) && this.SelectedAbsentType != null);
            this.CancelCommand = new Command(this.DoCancel);

            // Starts loading without waiting. The constructor returns at the first await inside
            // PopulateData, and the list arrives later through the AbsentTypes setter.
            this.PopulateData();
        }

        protected override void OnScreenTimeout()
        {
            // Sends the user back to the logon view, as root, with a timeout status message.
            this.AsRoot<TimeAndAttendance.Views.LogonView>(new LogonViewModel.Status("Screen timed out."));
        }

        private async void PopulateData()
        {
            try
            {
                this.SetLoadingRunning("Loading absentee reasons...");

                // Only types whose Selectable equals true are offered. The filtered list is built
                // first and assigned once, so bindings see a single change rather than one per
                // item.
                List<ApiAbsentType> laatTypes = await ServerInterface.Api.AbsentTypesGetAllAsync();
                ObservableCollection<ApiAbsentType> ocTypes = new ObservableCollection<ApiAbsentType>();

                foreach (ApiAbsentType aatType in laatTypes)
                {
                    if (aatType.Selectable == true)
                    {
                        ocTypes.Add(aatType);
                    }
                }

                this.AbsentTypes = ocTypes;
            }
            catch (Exception ex)
            {
                await this.DisplayAlertAsync("Error", ex.Message, "OK");
                // A form without absence types cannot be completed, so a load failure shows the
                // error and leaves the page.
                await this.PopPageAsync();
            }
            finally
            {
                this.SetLoadingComplete();
            }
        }

        protected override void Init(object initData)
        {
            // Expects an InitData with a non-null Employee, since LeaveHours is read here and
            // Employee.ID is read in DoAccept. Any other initData changes nothing.
            if (initData is InitData idData)
            {
                this.Employee = idData.Employee;
                this.ShowOverseasForm = idData.RequireOverseasForm;
                this.Entitlement = idData.Employee.LeaveHours;
            }
        }

        protected override void ReverseInit(object returnedData)
        {
            // Anything that is not a ResponseData adds nothing. Each ResponseData adds one entry,
            // so picking the same file twice lists it twice.
            if (returnedData is BookLeaveSelectDocumentViewModel.ResponseData rdResponseData)
            {
                this.Documents.Add(rdResponseData.Document);
            }
        }

        private async void DoAddDocument()
        {
            try
            {
                this.SetLoadingRunning("Please wait...");

                // The loading message covers only the push; the chosen document arrives later
                // through ReverseInit.
                await this.PushPageAsync<TimeAndAttendance.Views.BookLeaveSelectDocumentView>();
            }
            catch (Exception ex)
            {
                await this.DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                this.SetLoadingComplete();
            }
        }

        private async void DoDeleteDocument(LeaveDocument ldDocument)
        {
            // The Contains check skips the prompt for an item no longer in the list; removal
            // happens only after the user answers Yes.
            if (this.m_ocDocuments.Contains(ldDocument))
            {
                if (await this.DisplayAlertAsync("Remove Document", "Are you sure you want to remove this document?", "Yes", "No"))
                {
                    this.m_ocDocuments.Remove(ldDocument);
                }
            }
        }

        private async void DoAccept()
        {
            try
            {
                this.SetLoadingRunning("Submitting leave request...");

                // Builds the request from the current form state, mapping ComingFromOverseas and
                // its location to HaveVisitors and WhereVisitors. Both location strings are sent
                // whatever the flags are, so text left in a hidden entry is submitted too.
                ApiLeave alNew = new ApiLeave();
                alNew.EmployeeID = this.Employee.ID;
                alNew.AbsentTypeID = this.SelectedAbsentType.ID;
                alNew.Description = this.Description;
                alNew.StartDate = this.StartDateTime;
                alNew.EndDate = this.EndDateTime;
                alNew.GoingOverseas = this.GoingOverseas;
                alNew.HaveVisitors = this.ComingFromOverseas;
                alNew.OverseasLocation = this.GoingOverseasLocation;
                alNew.WhereVisitors = this.ComingFromOverseasLocation;

                // Each attached document is converted with ToApiLeaveDocument, in list order.
                foreach (LeaveDocument ldDocument in this.Documents)
                {
                    alNew.LeaveDocuments.Add(ldDocument.ToApiLeaveDocument());
                }

                await ServerInterface.Api.EmployeesLeaveRequest(alNew);

                // Reached only when the request call completes without throwing. On an error the
                // alert shows and the form keeps everything entered, so the user can try again.
                this.AsRoot<TimeAndAttendance.Views.LogonView>(new LogonViewModel.Status("Leave request submitted."));
            }
            catch (Exception ex)
            {
                await this.DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                this.SetLoadingComplete();
            }
        }

        private async void DoCancel()
        {
            // Leaves without submitting, and nothing is returned to the previous page.
            await this.PopPageAsync();
        }


        /// <summary>
        /// Passed to Init when the page opens: the employee the leave is for, and whether the
        /// overseas questions are shown.
        /// </summary>
        public class InitData
        {
            public ApiEmployee Employee { get; }
            public bool RequireOverseasForm { get; }


            public InitData(ApiEmployee aeEmployee, bool blnRequireOverseasForm)
            {
                this.Employee = aeEmployee;
                this.RequireOverseasForm = blnRequireOverseasForm;
            }
        }
    }
}
