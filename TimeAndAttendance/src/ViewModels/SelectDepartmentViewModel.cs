/*
 * Lets an employee pick a department before a pending start-shift or select-jobs request is
 * carried out. Init receives one of the two requests and takes the employee from it. It then loads
 * the selectable departments from the server and preselects the one whose ID matches the
 * employee's own department. Whichever request arrived is kept in its field, and DoSelect later
 * writes the chosen department into that same request and hands it to the matching base-class
 * action. Select stays disabled until both an employee and a department are set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TimeAndAttendance.ViewModels;
using TimeAndAttendance.Server;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using TimeAndAttendance.Views;
using TimeManagerWebClient.Models;

namespace TimeAndAttendance.ViewModels
{
  public class SelectDepartmentViewModel : BaseActionViewModel
  {
    private ApiEmployee m_aeEmployee;
    private ObservableCollection<ApiDepartment> m_ocDepartments;
    private ApiDepartment m_adSelectedDepartment;
    private SelectJobsRequest m_sjrSelectJobsRequest;
    private StartShiftRequest m_ssrStartShiftRequest;

    public SelectDepartmentViewModel()
    {
      // The predicate is re-evaluated only when the Employee or SelectedDepartment setter calls
      // ChangeCanExecute, so any new input to it needs the same call.
      SelectCommand = new Command(DoSelect,()=>(SelectedDepartment!=null && Employee!=null));
      CancelCommand = new Command(DoCancel);
    }

    protected override void OnScreenTimeout()
    {
      AsRoot<LogonView>(new LogonViewModel.Status("Screen timed out."));
    }

    protected override async void Init(object initData)
    {
      InitData idData = initData as InitData;
      if (idData != null)
      {
        try
        {
          // A start-shift request takes precedence, and the select-jobs request is used only when
          // it is absent, so InitData built by either constructor works here.
          if (idData.StartShiftRequest != null)
          {
            m_ssrStartShiftRequest = idData.StartShiftRequest;
            Employee = idData.StartShiftRequest.Employee;
          }
          else
          {
            m_sjrSelectJobsRequest = idData.SelectJobsRequest;
            Employee = idData.SelectJobsRequest.Employee;
          }

          // Read before the list loads so the loop below can preselect it. If no selectable
          // department has this ID, nothing is preselected. The loop does not break, so with
          // repeated IDs the last match wins.
          long lngDepartmentID = Employee.DepartmentID;
          await PopulateDepartments();
          foreach (ApiDepartment adDepartment in Departments)
          {
            if (adDepartment.ID == lngDepartmentID)
            {
              SelectedDepartment = adDepartment;
            }
          }
        }
        catch (Exception ex)
        {
          // Any failure, including a null request inside InitData, ends as an alert rather than
          // escaping this async void method.
          await DisplayAlertAsync("Error", ex.Message, "OK");
        }
        finally
        {
          SetLoadingComplete();
        }
      }
    }

    // populates the list of selectable departments for this screen.
    private async Task PopulateDepartments()
    {
      List<ApiDepartment> lstDepartments = await ServerInterface.Api.DepartmentsGetAllAsync();
      ObservableCollection<ApiDepartment> ocDepartments = new ObservableCollection<ApiDepartment>();
      foreach (ApiDepartment ad in lstDepartments)
      {
        // Departments whose Selectable flag is false are left out. The filtered set is built aside
        // and assigned once, so the view sees a single Departments change instead of one per added
        // item.
        if (ad.Selectable)
        {
          ocDepartments.Add(ad);
        }
      }
      Departments = ocDepartments;
    }

    private async void DoSelect()
    {
      try
      {
        // Tests the same field Init filled, so the department goes back into whichever request
        // opened this screen.
        if (m_ssrStartShiftRequest != null)
        {
          m_ssrStartShiftRequest.Department = SelectedDepartment;
          await PerformStartShift(m_ssrStartShiftRequest);
        }
        else
        {
          m_sjrSelectJobsRequest.Department = SelectedDepartment;
          await PerformSelectJobs(m_sjrSelectJobsRequest);
        }
      }
      catch (Exception ex)
      {
        await DisplayAlertAsync("Error", ex.Message, "OK");
      }
      finally
      {
        // Runs after success or failure, so the loading state is cleared either way.
        SetLoadingComplete();
      }
    }

    private async void DoCancel()
    {
      await PopPageAsync(null);
    }

    public ApiEmployee Employee
    {
      get => m_aeEmployee;
      private set
      {
        m_aeEmployee = value;
        NotifyPropertyChanged("Employee");
        SelectCommand.ChangeCanExecute();
      }
    }

    public ObservableCollection<ApiDepartment> Departments
    {
      get => m_ocDepartments;
      private set
      {
        m_ocDepartments = value;
        NotifyPropertyChanged("Departments");
      }
    }

    public ApiDepartment SelectedDepartment
    {
      get => m_adSelectedDepartment;
      set
      {
        m_adSelectedDepartment = value;
        NotifyPropertyChanged("SelectedDepartment");
        SelectCommand.ChangeCanExecute();
      }
    }

    public Command SelectCommand { get; }
    public Command CancelCommand { get; }

    public class InitData
    {
      public SelectJobsRequest SelectJobsRequest { get; }
      public StartShiftRequest StartShiftRequest { get; }

      public InitData(SelectJobsRequest sjrSelectJobsRequest)
      {
        SelectJobsRequest = sjrSelectJobsRequest;
      }

      public InitData(StartShiftRequest ssrStartShiftRequest)
      {
        StartShiftRequest = ssrStartShiftRequest;
      }
    }
  }
}
