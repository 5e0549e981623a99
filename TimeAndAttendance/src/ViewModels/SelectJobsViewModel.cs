/*
 * Lets an employee choose one or more jobs, from all or recent jobs, or scan a job barcode. It
 * then either runs the select-jobs action at once or moves to the cost code screen, depending on
 * the job-select method in InitData. This class only reads and clears SelectedJobs. Next is
 * enabled by HasSelectedJobs, a separate flag with a public setter, not by the collection's count.
 * A scanned barcode skips the list, and its resolved details alone are sent on. Every job sent
 * onward gets the plain Job type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using TimeAndAttendance.ViewModels;
using Xamarin.Forms;
using TimeAndAttendance.Views;
using TimeAndAttendance.Server;
using TimeManagerWebClient.Models;
using TimeManagerWebClient.Enums;
using TimeManagerWebClient.Responses;

namespace TimeAndAttendance.ViewModels
{
  public class SelectJobsViewModel : BaseActionViewModel
  {
    private ApiEmployee m_aeEmployee;
    private bool m_blnShowRecent;
    private ObservableCollection<ApiJob> m_ocJobs;
    /// <summary>
    /// Created here and never replaced in this class. PopulateData clears it in place, so anything
    /// bound to it keeps the same instance.
    /// </summary>
    private ObservableCollection<ApiJob> m_ocSelectedJobs = new ObservableCollection<ApiJob>();
    /// <summary>
    /// Kept apart from SelectedJobs.Count. Only this flag's setter refreshes Next.
    /// </summary>
    private bool m_blnHasSelectedJobs;
    private bool m_blnMultiJob;
    private JobSelectMethodEnum m_jsmeJobSelectMethod;
    /// <summary>
    /// Starts empty so the button text is never null. It stays empty if the method in InitData
    /// matches neither case below.
    /// </summary>
    private string m_strNextText = string.Empty;

    public SelectJobsViewModel()
    {
      ScanBarcodeCommand = new Command(DoScanBarcode);
      CancelCommand = new Command(DoCancel);
      NextCommand = new Command(DoNext,()=>(HasSelectedJobs));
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
        m_jsmeJobSelectMethod = idData.JobSelectMethod;
        MultiJob = idData.EnableMultiJob;
        // "Select" means the action finishes on this screen, and "Next" means a cost code step
        // follows. This matches the branches in DoNext and ProcessBarcode.
        switch(idData.JobSelectMethod)
        {
          case JobSelectMethodEnum.SelectJobOnly:
            NextText = "Select";
            break;
          case JobSelectMethodEnum.SelectJobAndCostCode:
            NextText = "Next";
            break;
        }
      }
    }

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

    public bool ShowRecent
    {
      get => m_blnShowRecent;
      set
      {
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

    public ObservableCollection<ApiJob> SelectedJobs
    {
      get => m_ocSelectedJobs;
      private set
      {
        m_ocSelectedJobs = value;
        NotifyPropertyChanged("SelectedJobs");
      }
    }

    public bool HasSelectedJobs
    {
      get => m_blnHasSelectedJobs;
      set
      {
        // Next is refreshed only when the flag actually changes.
        if (SetValue(ref m_blnHasSelectedJobs,value,nameof(
                        HasSelectedJobs))) NextCommand.ChangeCanExecute();
      }
    }

    public bool MultiJob
    {
      get => m_blnMultiJob;
      set
      {
        SetValue(ref m_blnMultiJob,value,nameof(MultiJob));
      }
    }

    public string NextText
    {
      get => m_strNextText;
      set
      {
        SetValue(ref m_strNextText,value,nameof(NextText));
      }
    }

    public Command ScanBarcodeCommand { get; }
    public Command CancelCommand { get; }
    public Command NextCommand { get; }

    public class InitData
    {
      public ApiEmployee Employee { get; }
      public JobSelectMethodEnum JobSelectMethod { get; }
      public bool EnableMultiJob { get; }

      public InitData(ApiEmployee aeEmployee,JobSelectMethodEnum jsmeJobSelectMethod,bool blnEnableMultiJob)
      {
        Employee = aeEmployee;
        JobSelectMethod = jsmeJobSelectMethod;
        EnableMultiJob = blnEnableMultiJob;
      }
    }

    private async void DoScanBarcode()
    {
      await PushPageAsync<BarcodeScannerView>(new BarcodeScannerViewModel.BarcodeSettings(string.Empty,"Scan job barcode now."));
    }

    private async void DoNext()
    {
      try
      {
        // Built from the selection as it is when Next runs. With a method matching neither case,
        // the list is built and nothing else happens.
        List<ApiJobDetails> lstadJobDetailsList = GetJobDetailsList();
        switch(m_jsmeJobSelectMethod)
        {
          case JobSelectMethodEnum.SelectJobOnly:
            await PerformSelectJobs(new SelectJobsRequest(Employee,lstadJobDetailsList));
            break;
          case JobSelectMethodEnum.SelectJobAndCostCode:
            // The request is handed to the cost code screen instead of being performed here.
            await PushPageAsync<SelectCostCodeView>(new SelectCostCodeViewModel.InitData(new SelectJobsRequest(Employee,lstadJobDetailsList)));
            break;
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

    private async void DoCancel()
    {
      await PopPageAsync(null);
    }

    private async void ProcessBarcode(string strBarcode)
    {
      try
      {
        SetLoadingRunning("Searching for barcode...");
        // Uses the single-argument resolve with no phase step, unlike the phase-aware lookup on
        // the other job screens.
        JobResolveBarcodeResponse jrbrResponse = await ServerInterface.Api.JobResolveBarcodeAsync(strBarcode);
        if (jrbrResponse.JobDetails != null)
        {
          // Only the scanned job is sent, and anything picked in the list is not included.
          List<ApiJobDetails> lstadSelected = new List<ApiJobDetails>();
          // Overwrites the returned type with Job, the same type GetJobDetailsList gives picked
          // jobs.
          jrbrResponse.JobDetails.JobType = JobTypeEnum.Job;
          lstadSelected.Add(jrbrResponse.JobDetails);
          switch(m_jsmeJobSelectMethod)
          {
            case JobSelectMethodEnum.SelectJobOnly:
              await PerformSelectJobs(new SelectJobsRequest(Employee,lstadSelected));
              break;
            case JobSelectMethodEnum.SelectJobAndCostCode:
              await PushPageAsync<SelectCostCodeView>(new SelectCostCodeViewModel.InitData(new SelectJobsRequest(Employee,lstadSelected)));
              break;
          }
        }
        else
        {
          // Reached only when the server returned no details for the barcode.
          await DisplayAlertAsync("Error", "Job was not found for this barcode.", "OK");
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
        // Clears in place. HasSelectedJobs is a separate flag that only its setter updates, so
        // clearing does not change it.
        SelectedJobs.Clear();
        if (ShowRecent)
        {
          // Either branch replaces Jobs with a new collection built from the server's list.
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
        await DisplayAlertAsync("Error", ex.Message, "OK");
      }
      finally
      {
        SetLoadingComplete();
      }
    }

    // creates a JobDetails object for each ApiJob in SelectedJobs observable collection.
    private List<ApiJobDetails> GetJobDetailsList()
    {
      List<ApiJobDetails> ljdJobDetailsList = new List<ApiJobDetails>();
      foreach (ApiJob ajSelected in m_ocSelectedJobs)
      {
        // One details object per picked job, in collection order, each typed as Job. An empty
        // selection gives an empty list.
        ljdJobDetailsList.Add(new ApiJobDetails(ajSelected,JobTypeEnum.Job));
      }
      return ljdJobDetailsList;
    }
  }
}
