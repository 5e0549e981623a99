/*
 * Lets the employee choose an absence reason, then finishes either an end-of-shift or a
 * mark-absent request with it. The constructor starts loading the selectable absent types straight
 * away, without waiting for Init. Init keeps whichever request InitData carries, and DoSelect
 * checks the same null test to decide which base-class call to make. Select is enabled only once
 * both an employee and an absent type are set.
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
    public class SelectAbsentTypeViewModel : BaseActionViewModel
    {
        public class InitData
        {
            public EndShiftRequest EndShiftRequest { get; }
            public MarkAbsentRequest MarkAbsentRequest { get; }

            /// <summary>
            /// Each constructor sets only one request, and the other stays null; Init and DoSelect
            /// rely on this to tell the two cases apart.
            /// </summary>
            public InitData(EndShiftRequest esrEndShiftRequest)
            {
                EndShiftRequest = esrEndShiftRequest;
            }

            public InitData(MarkAbsentRequest marMarkAbsentRequest)
            {
                MarkAbsentRequest = marMarkAbsentRequest;
            }
        }

        private ApiEmployee m_aeEmployee;
        public ApiEmployee Employee
        {
            get { return m_aeEmployee; }
            // Setting the employee re-checks SelectCommand, because its rule needs a non-null
            // Employee as well as a selected type.
            private set { m_aeEmployee = value; NotifyPropertyChanged(nameof(Employee)); SelectCommand.ChangeCanExecute(); }
        }

        private ObservableCollection<ApiAbsentType> m_ocAbsentTypes;
        public ObservableCollection<ApiAbsentType> AbsentTypes
        {
            get { return m_ocAbsentTypes; }
            private set { m_ocAbsentTypes = value; NotifyPropertyChanged(nameof(AbsentTypes)); }
        }

        private ApiAbsentType m_aatSelectedAbsentType;
        public ApiAbsentType SelectedAbsentType
        {
            get { return m_aatSelectedAbsentType; }
            set { m_aatSelectedAbsentType = value; NotifyPropertyChanged(nameof(SelectedAbsentType)); SelectCommand.ChangeCanExecute(); }
        }

        public Command SelectCommand { get; }
        public Command CancelCommand { get; }

        private EndShiftRequest m_esrEndShiftRequest;
        private MarkAbsentRequest m_marMarkAbsentRequest;

        public SelectAbsentTypeViewModel()
        {
            SelectCommand = new Command(DoSelect, () => SelectedAbsentType != null && Employee != null);
            CancelCommand = new Command(DoCancel);

            // Runs before Init can be called, so the reason list loads separately from the request
            // being handled.
            PopulateData();
        }

        protected override void OnScreenTimeout()
        {
            AsRoot<LogonView>(new LogonViewModel.Status("Screen timed out."));
        }

        protected override void Init(object initData)
        {
            if (initData is InitData id)
            {
                // If EndShiftRequest is null, the mark-absent branch is taken even when
                // MarkAbsentRequest is also null.
                if (id.EndShiftRequest != null)
                {
                    m_esrEndShiftRequest = id.EndShiftRequest;
                    Employee = id.EndShiftRequest.Employee;
                }
                else
                {
                    m_marMarkAbsentRequest = id.MarkAbsentRequest;
                    Employee = id.MarkAbsentRequest.Employee;
                }
            }
        }

        private async void PopulateData()
        {
            try
            {
                // Only types with Selectable set are kept. For example, five types with two not
                // selectable leave three on screen.
                SetLoadingRunning("Loading absentee reasons...");

                List<ApiAbsentType> lstAbsentTypes = await Server.ServerInterface.Api.AbsentTypesGetAllAsync();

                ObservableCollection<ApiAbsentType> ocAbsentTypes = new ObservableCollection<ApiAbsentType>();

                foreach (ApiAbsentType aatAbsentType in lstAbsentTypes)
                {
                    if (aatAbsentType.Selectable)
                    {
                        ocAbsentTypes.Add(aatAbsentType);
                    }
                }

                AbsentTypes = ocAbsentTypes;
            }
            catch (Exception ex)
            {
                await DisplayAlertAsync("Error", ex.Message, "OK");
                // If loading fails, the page cannot be used, so after the alert it pops back to
                // the previous page.
                await PopPageAsync();
            }
            finally
            {
                SetLoadingComplete();
            }
        }

        private async void DoSelect()
        {
            try
            {
                if (m_esrEndShiftRequest != null)
                {
                    // The chosen reason is written into the stored request, and that request is
                    // then sent by the matching base-class operation.
                    m_esrEndShiftRequest.AbsentType = SelectedAbsentType;
                    await PerformEndShift(m_esrEndShiftRequest);
                }
                else
                {
                    m_marMarkAbsentRequest.AbsentType = SelectedAbsentType;
                    await PerformMarkAbsent(m_marMarkAbsentRequest);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                // The busy indicator is cleared here whether the request succeeded or failed.
                SetLoadingComplete();
            }
        }

        private async void DoCancel()
        {
            await PopPageAsync();
        }
    }
}
