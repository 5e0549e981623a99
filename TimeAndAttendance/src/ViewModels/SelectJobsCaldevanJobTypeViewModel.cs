/*
 * Offers an employee a workshop, travel or site job type, or stopping all jobs. Each option is
 * enabled by the matching flag in the logon response passed in through InitData. Picking a job
 * type opens the job list screen with the employee and that type, while stop-all runs the
 * base-class action directly. Until LogOnResponse is set, every option but Cancel is disabled,
 * because each predicate falls back to false on null.
 */
using System;
using System.Runtime.CompilerServices;
using TimeAndAttendance.ViewModels;
using Xamarin.Forms;
using TimeAndAttendance.Views;
using TimeAndAttendance.Server;
using TimeManagerWebClient.Enums;
using TimeManagerWebClient.Models;
using TimeManagerWebClient.Responses;

namespace TimeAndAttendance.ViewModels
{
  public class SelectJobsCaldevanJobTypeViewModel : BaseActionViewModel
  {
    private ApiEmployee m_aeEmployee;
    private ActionLogOnResponse m_alorLogOnResponse;

    public SelectJobsCaldevanJobTypeViewModel()
    {
      // Each predicate reads LogOnResponse with a false fallback. The LogOnResponse setter
      // refreshes all four, so assigning it in Init is what turns these buttons on.
      JobTypeWorkshopCommand = new Command(()=>DoSelectJobType(JobTypeEnum.Workshop),()=>(LogOnResponse?.CanJobTypeWorkshop ?? false));
      JobTypeTravelCommand = new Command(()=>DoSelectJobType(JobTypeEnum.Travel),()=>(LogOnResponse?.CanJobTypeTravel ?? false));
      JobTypeSiteCommand = new Command(()=>DoSelectJobType(JobTypeEnum.Site),()=>(LogOnResponse?.CanJobTypeSite ?? false));
      StopAllJobsCommand = new Command(DoStopAllJobs,()=>(LogOnResponse?.CanStopAllJobs ?? false));
      CancelCommand = new Command(DoCancel);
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
        // Set after Employee. Only this setter refreshes command state, so the buttons reflect the
        // response once Init finishes.
        LogOnResponse = idData.LogOnResponse;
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

    public ActionLogOnResponse LogOnResponse
    {
      get => m_alorLogOnResponse;
      private set
      {
        m_alorLogOnResponse = value;
        NotifyPropertyChanged("LogOnResponse");
        JobTypeWorkshopCommand.ChangeCanExecute();
        JobTypeTravelCommand.ChangeCanExecute();
        JobTypeSiteCommand.ChangeCanExecute();
        StopAllJobsCommand.ChangeCanExecute();
      }
    }

    public Command JobTypeWorkshopCommand { get; }
    public Command JobTypeTravelCommand { get; }
    public Command JobTypeSiteCommand { get; }
    public Command StopAllJobsCommand { get; }
    public Command CancelCommand { get; }

    public class InitData
    {
      public ApiEmployee Employee { get; }
      public ActionLogOnResponse LogOnResponse { get; }

      public InitData(ApiEmployee aeEmployee, ActionLogOnResponse alorLogOnResponse)
      {
        Employee = aeEmployee;
        LogOnResponse = alorLogOnResponse;
      }
    }

    /// <summary>
    /// The type chosen here is passed to the job list screen, which writes it onto every job it
    /// resolves.
    /// </summary>
    private async void DoSelectJobType(JobTypeEnum jtJobType)
    {
      await PushPageAsync<SelectJobsCaldevanView>(new SelectJobsCaldevanViewModel.InitData(Employee,jtJobType));
    }

    private async void DoStopAllJobs()
    {
      try
      {
        // Errors from stopping all jobs are shown as an alert, and the loading state is cleared in
        // either case.
        await PerformStopAllJobs(Employee);
      }
      catch(Exception ex)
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
  }
}
