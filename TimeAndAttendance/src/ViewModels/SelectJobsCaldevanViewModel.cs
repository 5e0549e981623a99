/*
 * Lists jobs, all or recent, and resolves a picked job or a scanned job barcode into job details
 * on the server. The details are stamped with the job type received in InitData. If the server
 * says a phase is needed, the phase screen is pushed with the barcode or the job, so it can repeat
 * the lookup with the phase added. Otherwise the details go straight to the base-class select-jobs
 * action. The constructor starts loading the list, and changing ShowRecent reloads it and clears
 * the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using TimeAndAttendance.ViewModels;
using Xamarin.Forms;
using TimeAndAttendance.Views;
using System.Threading.Tasks;
using TimeAndAttendance.Server;
using TimeManagerWebClient.Enums;
using TimeManagerWebClient.Models;
using TimeManagerWebClient.Responses;

namespace TimeAndAttendance.ViewModels
{
  public class SelectJobsCaldevanViewModel : BaseActionViewModel
  {
    private ApiEmployee m_aeEmployee;
    private JobTypeEnum m_jtJobType;
    private bool m_blnShowRecent;
    private ObservableCollection<ApiJob> m_ocJobs;
    private ApiJob m_ajSelectedJob;

    public SelectJobsCaldevanViewModel()
    {
      ScanBarcodeCommand = new Command(DoScanBarcode);
      CancelCommand = new Command(DoCancel);
      NextCommand = new Command(DoNext,()=>(SelectedJob!=null));
      // PopulateData is async void, so the constructor does not wait for the jobs to load.
      PopulateData();
    }

    protected override void OnScreenTimeout()
    {
      AsRoot<LogonView>(new LogonViewModel.Status("Screen timed out."));
    }

    protected override void Init(object initData)
    {
      InitData idData = initData as InitData;
      if (idData != null)
      {
        Employee = idData.Employee;
        JobType = idData.JobType;
      }
    }

    /// <summary>
    /// Only a scanner result is handled. A cancelled or different return leaves the screen
    /// unchanged.
    /// </summary>
    protected override void ReverseInit(object returnedData)
    {
      BarcodeScannerViewModel.BarcodeResult brResult = returnedData as BarcodeScannerViewModel.BarcodeResult;
      if (brResult!=null)
      {
        ProcessBarcode(brResult.Barcode);
      }
    }

    public ApiEmployee Employee
    {
      get => m_aeEmployee;
      private set
      {
        m_aeEmployee = value;
        NotifyPropertyChanged("Employee");
      }
    }

    public JobTypeEnum JobType
    {
      get => m_jtJobType;
      private set
      {
        SetValue(ref m_jtJobType,value,nameof(JobType));
      }
    }

    public bool ShowRecent
    {
      get => m_blnShowRecent;
      set
      {
        // Reloads only on an actual change, so setting the same value does not fetch the list
        // again.
        if (SetValue(ref m_blnShowRecent,value,nameof(ShowRecent)))
        {
          PopulateData();
        }
      }
    }

    public ObservableCollection<ApiJob> Jobs
    {
      get => m_ocJobs;
      private set
      {
        m_ocJobs = value;
        NotifyPropertyChanged("Jobs");
      }
    }

    public ApiJob SelectedJob
    {
      get => m_ajSelectedJob;
      set
      {
        // Setting null, as PopulateData does on each reload, disables Next.
        m_ajSelectedJob = value;
        NotifyPropertyChanged("SelectedJob");
        NextCommand.ChangeCanExecute();
      }
    }

    public Command ScanBarcodeCommand { get; }
    public Command CancelCommand { get; }
    public Command NextCommand { get; }

    public class InitData
    {
      public ApiEmployee Employee { get; }
      public JobTypeEnum JobType { get; }

      public InitData(ApiEmployee aeEmployee, JobTypeEnum jtJobType)
      {
        Employee = aeEmployee;
        JobType = jtJobType;
      }
    }

    private async void DoScanBarcode()
    {
      await PushPageAsync<BarcodeScannerView>(new BarcodeScannerViewModel.BarcodeSettings(string.Empty,"Scan job barcode now."));
    }

    private async void DoNext()
    {
      if (SelectedJob != null)
      {
        await ProcessJob(SelectedJob);
      }
    }

    private async void DoCancel()
    {
      await PopPageAsync(null);
    }

    private async void ProcessBarcode(string strBarcode)
    {
      try
      {
        SetLoadingRunning("Processing scan...");
        // Null as the second argument resolves the barcode alone, without a phase. The phase
        // screen passes its code in this same slot.
        JobResolveCaldevanBarcodeResponse jrcbrResponse = await ServerInterface.Api.JobResolveCaldevanBarcodeAsync(strBarcode,null);
        if (jrcbrResponse.JobDetails!=null)
        {
          jrcbrResponse.JobDetails.JobType = JobType;
        }
        // The phase check comes before the not-found check, so a phase request is honoured even
        // when no details came back.
        if (jrcbrResponse.NeedPhaseScan)
        {
          // The raw barcode goes to the phase screen, so it can call the barcode resolve again
          // with the phase added.
          await PushPageAsync<SelectJobsCaldevanPhaseView>(new SelectJobsCaldevanPhaseViewModel.InitData(Employee,strBarcode,JobType));
        }
        else if (jrcbrResponse.JobDetails == null)
        {
          await DisplayAlertAsync("Error", "Job was not found for this barcode.", "OK");
        }
        else
        {
          await PerformSelectJobs(new SelectJobsRequest(Employee,new List<ApiJobDetails>(){jrcbrResponse.JobDetails}));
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

    private async Task ProcessJob(ApiJob ajJob)
    {
      try
      {
        SetLoadingRunning("Processing selection...");
        // Resolves by the job's code with no phase, the code-based twin of the barcode lookup
        // above.
        JobResolveCaldevanBarcodeResponse jrcbrResponse = await ServerInterface.Api.JobResolveCaldevanJobAsync(ajJob.Code,null);
        if (jrcbrResponse.JobDetails != null)
        {
          jrcbrResponse.JobDetails.JobType = JobType;
        }
        if (jrcbrResponse.NeedPhaseScan)
        {
          // Passing the job, not a barcode, makes the phase screen use the code-based resolve.
          await PushPageAsync<SelectJobsCaldevanPhaseView>(new SelectJobsCaldevanPhaseViewModel.InitData(Employee,ajJob,JobType));
        }
        else
        {
          // Sends the resolved details as a one-item list, the same shape the barcode path builds.
          await PerformSelectJobs(new SelectJobsRequest(Employee,new List<ApiJobDetails>(){jrcbrResponse.JobDetails}));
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

    // populates the list of jobs for this screen. Called when the screen is created and whenever ShowRecent changes
    private async void PopulateData()
    {
      try
      {
        SetLoadingRunning("Loading jobs...");
        // Cleared before the fetch, so Next is disabled and no selection from the old list carries
        // into the new one.
        SelectedJob = null;
        if (ShowRecent)
        {
          // Recent and full lists come from separate server calls. Either result replaces Jobs as
          // a new collection.
          List<ApiJob> lstJobItems = await ServerInterface.Api.JobsGetRecentAsync();
          Jobs = new ObservableCollection<ApiJob>(lstJobItems);
        }
        else
        {
          List<ApiJob> lstJobItems = await ServerInterface.Api.JobsGetAllAsync();
          Jobs = new ObservableCollection<ApiJob>(lstJobItems);
        }
      }
      catch (Exception ex)
      {
        // A failed load leaves the previous Jobs in place and shows the error as an alert.
        await DisplayAlertAsync("Error", ex.Message, "OK");
      }
      finally
      {
        SetLoadingComplete();
      }
    }
  }
}
