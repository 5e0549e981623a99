/*
 * Picks a cost code for a pending job selection and submits it. The constructor loads all cost
 * codes, and toggling ShowRecent reloads either the recent list or the full list. A code can be
 * chosen from the list and confirmed with Next, or scanned as a barcode; the scanner returns
 * through ReverseInit and the barcode is resolved by the server. Either way, the chosen code's ID
 * and ExternalID are copied into every job of the stored SelectJobsRequest before
 * PerformSelectJobs sends it.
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
    public class SelectCostCodeViewModel : BaseActionViewModel
    {
        public class InitData
        {
            public SelectJobsRequest Request { get; }

            public InitData(SelectJobsRequest sjrRequest)
            {
                Request = sjrRequest;
            }
        }

        private ApiEmployee m_aeEmployee;
        public ApiEmployee Employee
        {
            get { return m_aeEmployee; }
            private set { m_aeEmployee = value; NotifyPropertyChanged(nameof(Employee)); }
        }

        private bool m_blnShowRecent;
        public bool ShowRecent
        {
            get { return m_blnShowRecent; }
            // Reloads only when SetValue reports a change, switching between the recent list and
            // the full list.
            set { if (SetValue(ref m_blnShowRecent, value)) { PopulateData(); } }
        }

        private ObservableCollection<ApiCostCode> m_ocCostCodes;
        public ObservableCollection<ApiCostCode> CostCodes
        {
            get { return m_ocCostCodes; }
            private set { m_ocCostCodes = value; NotifyPropertyChanged(nameof(CostCodes)); }
        }

        private ApiCostCode m_accSelectedCostCode;
        public ApiCostCode SelectedCostCode
        {
            get { return m_accSelectedCostCode; }
            // Next is enabled only while a cost code is selected; the setter re-checks the rule on
            // every change.
            set { m_accSelectedCostCode = value; NotifyPropertyChanged(nameof(SelectedCostCode)); NextCommand.ChangeCanExecute(); }
        }

        public Command ScanBarcodeCommand { get; }
        public Command CancelCommand { get; }
        public Command NextCommand { get; }

        /// <summary>
        /// Set only by Init. DoNext and ProcessBarcode both change its jobs in place.
        /// </summary>
        private SelectJobsRequest m_sjrRequest;

        public SelectCostCodeViewModel()
        {
            ScanBarcodeCommand = new Command(DoScanBarcode);
            CancelCommand = new Command(DoCancel);
            NextCommand = new Command(DoNext, () => SelectedCostCode != null);

            // ShowRecent is still false here, so the first load fetches all cost codes.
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
                Employee = id.Request.Employee;

                m_sjrRequest = id.Request;
            }
        }

        protected override void ReverseInit(object returnedData)
        {
            if (returnedData is BarcodeScannerViewModel.BarcodeResult br)
            {
                ProcessBarcode(br.Barcode);
            }
        }

        private async void DoScanBarcode()
        {
            // The result comes back through ReverseInit as BarcodeResult.
            await PushPageAsync<BarcodeScannerView>(new BarcodeScannerViewModel.BarcodeSettings(string.Empty, "Scan cost code barcode now."));
        }

        private async void DoNext()
        {
            try
            {
                // Every job in the request gets the same cost code. For example, three jobs all
                // receive the selected ID and ExternalID.
                foreach (ApiJobDetails ajd in m_sjrRequest.Jobs)
                {
                    ajd.CyrofenCostCodeID = SelectedCostCode.ID;
                    ajd.ExternalCostCodeID = SelectedCostCode.ExternalID;
                }

                await PerformSelectJobs(m_sjrRequest);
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

        private async void ProcessBarcode(string strBarcode)
        {
            try
            {
                SetLoadingRunning("Searching for barcode...");

                // A scanned code that resolves to a cost code is applied and submitted at once,
                // without the Next step.
                var jrbr = await Server.ServerInterface.Api.JobResolveBarcodeAsync(strBarcode);

                if (jrbr.CostCode != null)
                {
                    foreach (ApiJobDetails ajd in m_sjrRequest.Jobs)
                    {
                        ajd.CyrofenCostCodeID = jrbr.CostCode.ID;
                        ajd.ExternalCostCodeID = jrbr.CostCode.ExternalID;
                    }

                    await PerformSelectJobs(m_sjrRequest);
                }
                else
                {
                    // A barcode that resolves to something other than a cost code leaves the
                    // request unchanged and shows this message.
                    await DisplayAlertAsync("Error", "Cost code was not found for this barcode.", "OK");
                }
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

        private async void PopulateData()
        {
            try
            {
                SetLoadingRunning("Loading cost codes...");

                // Clearing the selection first disables Next while the list is replaced, so a code
                // from the old list cannot be submitted.
                SelectedCostCode = null;

                if (ShowRecent)
                {
                    List<ApiCostCode> lstCostCodes = await Server.ServerInterface.Api.CostCodesGetRecentAsync();

                    CostCodes = new ObservableCollection<ApiCostCode>(lstCostCodes);
                }
                else
                {
                    List<ApiCostCode> lstCostCodes = await Server.ServerInterface.Api.CostCodesGetAllAsync();

                    CostCodes = new ObservableCollection<ApiCostCode>(lstCostCodes);
                }
            }
            catch (Exception ex)
            {
                // On failure the previous CostCodes collection stays bound, but the selection has
                // already been cleared.
                await DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                SetLoadingComplete();
            }
        }
    }
}
