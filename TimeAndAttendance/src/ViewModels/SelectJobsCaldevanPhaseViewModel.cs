/*
 * Takes a four-digit phase code, typed or scanned, for a job that the server said needs a phase.
 * It then resolves the job plus phase and runs the select-jobs action. InitData carries either the
 * scanned job barcode or a job picked from the list. ProcessBarcode sends the phase through the
 * barcode-based or the code-based resolve call to match. Typed codes go through Next, which the
 * PhaseCode setter re-enables only while the text validates. Scanned codes return through
 * ReverseInit and are passed on without that check.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TimeAndAttendance.ViewModels;
using Xamarin.Forms;
using TimeAndAttendance.Views;
using System.Text.RegularExpressions;
using TimeManagerWebClient.Enums;
using TimeManagerWebClient.Models;
using TimeAndAttendance.Server;

namespace TimeAndAttendance.ViewModels
{
  public class SelectJobsCaldevanPhaseViewModel : BaseActionViewModel
  {
    private ApiEmployee m_aeEmployee;
    private string m_strJobBarcode;
    private ApiJob m_ajJob;
    private JobTypeEnum m_jtJobType;
    private string m_strPhaseCode;

    public SelectJobsCaldevanPhaseViewModel()
    {
      ScanBarcodeCommand = new Command(DoScanBarcode);
      CancelCommand = new Command(DoCancel);
      // Next is enabled only while PhaseCode passes ValidatePhaseCode, and the PhaseCode setter is
      // what triggers the recheck.
      NextCommand = new Command(DoNext,()=>(ValidatePhaseCode(PhaseCode)));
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
        // Only one of barcode or job is filled, depending on which InitData constructor was used.
        // ProcessBarcode tests the barcode for null to choose between them.
        m_strJobBarcode = idData.JobBarcode;
        m_ajJob = idData.Job;
        m_jtJobType = idData.JobType;
      }
    }

    protected override void ReverseInit(object returnedData)
    {
      // Runs when a pushed page returns. Only a barcode scanner result is acted on, and any other
      // returned data is ignored.
      BarcodeScannerViewModel.BarcodeResult brResult = returnedData as BarcodeScannerViewModel.BarcodeResult;
      if (brResult != null)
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

    public string PhaseCode
    {
      get => m_strPhaseCode;
      set
      {
        // SetValue reports whether the value changed, so Next is re-evaluated only on real edits.
        if (SetValue(ref m_strPhaseCode,value,nameof(PhaseCode)))
        {
          NextCommand.ChangeCanExecute();
        }
      }
    }


    public Command ScanBarcodeCommand { get; }
    public Command CancelCommand { get; }
    public Command NextCommand { get; }

    public class InitData
    {
      public ApiEmployee Employee { get; }
      public string JobBarcode { get; }
      public ApiJob Job { get; }
      public JobTypeEnum JobType { get; }

      public InitData(ApiEmployee aeEmployee, string strJobBarcode,JobTypeEnum jtJobType)
      {
        Employee = aeEmployee;
        JobBarcode=strJobBarcode;
        JobType=jtJobType;
      }

      public InitData(ApiEmployee aeEmployee, ApiJob ajJob,JobTypeEnum jtJobType)
      {
        Employee = aeEmployee;
        Job = ajJob;
        JobType = jtJobType;
      }
    }

    private async void DoScanBarcode()
    {
      // The extra true is user data, handed back unchanged with the result; nothing here reads it,
      // and the job scan on the previous screen passes none.
      await PushPageAsync<BarcodeScannerView>(new BarcodeScannerViewModel.BarcodeSettings(string.Empty,"Scan phase barcode now.",true));
    }

    private async void DoCancel()
    {
      await PopPageAsync(null);
    }

    private void DoNext()
    {
      if (ValidatePhaseCode(PhaseCode))
      {
        ProcessBarcode(PhaseCode);
      }
    }

    private bool ValidatePhaseCode(string strPhaseCode)
    {
      // Example: "0123" passes, while "123", "12345", "12a4", an empty string and null all fail.
      return !string.IsNullOrEmpty(strPhaseCode) && strPhaseCode.Length==4 && Regex.IsMatch(strPhaseCode,"^[0-9]{4}$");
    }

    private async void ProcessBarcode(string strBarcode)
    {
      try
      {
        SetLoadingRunning("Processing scan...");
        TimeManagerWebClient.Responses.JobResolveCaldevanBarcodeResponse jrcbrResponse;
        // The barcode path resolves with both scans, and the job path with the job's code plus the
        // phase. Both give the same response type.
        if (m_strJobBarcode != null)
        {
          jrcbrResponse = await ServerInterface.Api.JobResolveCaldevanBarcodeAsync(m_strJobBarcode,strBarcode);
        } else
        {
          jrcbrResponse = await ServerInterface.Api.JobResolveCaldevanJobAsync(m_ajJob.Code,strBarcode);
        }
        if (jrcbrResponse.JobDetails != null)
        {
          // The job type chosen earlier in the flow replaces whatever type the returned details
          // hold.
          jrcbrResponse.JobDetails.JobType = m_jtJobType;
        }
        // Asking for the phase again after one was sent is reported as a server error. It ends
        // here rather than pushing another phase screen.
        if (jrcbrResponse.NeedPhaseScan)
        {
          await DisplayAlertAsync("Error","Phase was supplied to server, but server requested it again. Contact your IT department.","OK");
        }
        else
        {
          // The resolved details are sent as a one-item list for this employee.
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
  }
}
