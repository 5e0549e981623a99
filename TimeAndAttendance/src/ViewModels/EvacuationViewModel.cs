using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using TimeAndAttendance.Helpers;
using TimeAndAttendance.Server;
using TimeManagerWebClient.Models;
using Xamarin.Forms;

namespace TimeAndAttendance.ViewModels
{
  /// <summary>
  /// Roll-call screen model. Server state arrives every ten seconds, on load and after each
  /// dispatch, and always replaces local rows by ContactID; local ticks show at once and are queued
  /// for sending.
  /// </summary>
  public class EvacuationViewModel
    : BaseViewModel
  {
    public class InitData
    {
      public ApiEmployee Employee { get; }

      public InitData(ApiEmployee aeEmployee)
      {
        Employee = aeEmployee;
      }
    }

    public enum FilterModeEnum
    {
      All,
      Evacuated,
      NotEvacuated
    }

    /// <summary>
    /// One row in the roll call. Only Evacuated is copied from the server row at construction; the
    /// date and marker fields stay null until the next server update sets them in place.
    /// </summary>
    public class ContactState
      : INotifyPropertyChanged
    {
      public long ContactID { get; }
      public string Code { get; }
      public string FullName { get; }

      private bool _evacuated;

      public bool Evacuated
      {
        get => _evacuated;
        set
        {
          if (!Equals(_evacuated, value))
          {
            _evacuated = value;
            OnPropertyChanged();
          }
        }
      }

      private DateTime? _evacuatedDateUtc;

      public DateTime? EvacuatedDateUtc
      {
        get => _evacuatedDateUtc;
        set
        {
          if (!Equals(_evacuatedDateUtc, value))
          {
            _evacuatedDateUtc = value;
            OnPropertyChanged();
          }
        }
      }

      private long? _evacuatedMarkedByID;

      public long? EvacuatedMarkedByID
      {
        get => _evacuatedMarkedByID;
        set
        {
          if (!Equals(_evacuatedMarkedByID, value))
          {
            _evacuatedMarkedByID = value;
            OnPropertyChanged();
          }
        }
      }

      private string _evacuatedMarkedByFullName;

      public string EvacuatedMarkedByFullName
      {
        get => _evacuatedMarkedByFullName;
        set
        {
          if (!Equals(_evacuatedMarkedByFullName, value))
          {
            _evacuatedMarkedByFullName = value;
            OnPropertyChanged();
          }
        }
      }

      public ContactState(
        ApiEvacStateContact apiState
      )
      {
        ContactID                   = apiState.ContactID;
        Code                        = apiState.Code;
        FullName                    = apiState.FullName;
        _evacuated                  = apiState.Evacuated;
      }

      public event PropertyChangedEventHandler PropertyChanged;

      private void OnPropertyChanged(
        [CallerMemberName] string property = null
      )
      {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
      }
    }

    private ApiEmployee employee;
    public ApiEmployee Employee
    {
      get
      {
        return employee;
      }

      private set
      {
        employee = value;
        NotifyPropertyChanged();
      }
    }

    private bool _evacuationActive;

    public bool EvacuationActive
    {
      get => _evacuationActive;
      private set
      {
        if (!Equals(_evacuationActive, value))
        {
          _evacuationActive = value;
          NotifyPropertyChanged();
        }
      }
    }

    private DateTime _evacuationStartedDateUtc;

    public DateTime EvacuationStartedDateUtc
    {
      get => _evacuationStartedDateUtc;
      private set
      {
        if (!Equals(_evacuationStartedDateUtc, value))
        {
          _evacuationStartedDateUtc = value;
          NotifyPropertyChanged();
        }
      }
    }

    private string _evacuationStartedBy;

    public string EvacuationStartedBy
    {
      get => _evacuationStartedBy;
      private set
      {
        if (!Equals(_evacuationStartedBy, value))
        {
          _evacuationStartedBy = value;
          NotifyPropertyChanged();
        }
      }
    }

    private int _totalEvacuated;

    public int TotalEvacuated
    {
      get => _totalEvacuated;
      private set
      {
        if (!Equals(_totalEvacuated, value))
        {
          _totalEvacuated = value;
          NotifyPropertyChanged();
        }
      }
    }

    private int _totalRemaining;

    public int TotalRemaining
    {
      get => _totalRemaining;
      private set
      {
        if (!Equals(_totalRemaining, value))
        {
          _totalRemaining = value;
          NotifyPropertyChanged();
        }
      }
    }

    private readonly ObservableCollection<ContactState> _employeeStates     = new ObservableCollection<ContactState>();
    /// <summary>
    /// Taps land here first, under a lock on this list, so a tap never waits on a send that is in
    /// progress.
    /// </summary>
    private readonly List<ApiEvacStateSetContact>       _incomingChanges    = new List<ApiEvacStateSetContact>();
    /// <summary>
    /// Pending sends, at most one entry per ContactID; the next tap for the same contact overwrites
    /// it. Entries are only removed after the server accepts the batch.
    /// </summary>
    private readonly List<ApiEvacStateSetContact>       _changesToDispatch  = new List<ApiEvacStateSetContact>();
    /// <summary>
    /// A Mutex is owned by the thread that waits on it, so the release must run on that same
    /// thread.
    /// </summary>
    private readonly Mutex                              _employeeStateUpdateMutex = new Mutex();

    private FilterModeEnum _filterMode;

    public FilterModeEnum FilterMode
    {
      get => _filterMode;
      set
      {
        if (!Equals(_filterMode, value))
        {
          _filterMode = value;
          NotifyPropertyChanged();
          // The display copy is filtered by FilterMode, so changing the mode has to rebuild the
          // visible rows.
          _employeeStatesDisplay.ReapplyFilter();
        }
      }
    }

    private readonly FilteredSortedObservableCollection<ContactState> _employeeStatesDisplay;
    public FilteredSortedObservableCollection<ContactState> EmployeeStates => _employeeStatesDisplay;

    public Command StartStopEvacuationCommand { get; }
    public Command<ContactState> ToggleEvacuatedCommand { get; }

    private bool _pageActive;

    public EvacuationViewModel()
    {  
      // Set before the timer starts so the polling loop runs its first cycle.
      _pageActive = true;

      _employeeStatesDisplay                 = new FilteredSortedObservableCollection<ContactState>(_employeeStates, EmployeeSortComparer, EmployeeFilter);
      StartStopEvacuationCommand             = new Command(DoStartStopEvacuation);
      ToggleEvacuatedCommand                 = new Command<ContactState>(DoToggleEvacuated);
      // Subscribed before PopulateData adds rows, so every row gets its PropertyChanged hook for
      // the totals.
      _employeeStates.CollectionChanged     += EmployeeStates_CollectionChanged;

      StartUpdateTimer();

      PopulateData();
    }

    protected override void OnScreenTimeout()
    {
      // Do nothing
    }

    protected override void Init(
      object initData
    )
    {
      if (initData is InitData aoInitData)
      {
        Employee = aoInitData.Employee;
      }
    }

    public override void OnDisappearing()
    {
      _pageActive               = false;

      base.OnDisappearing();
    }

    private bool EmployeeFilter(
      ContactState obj
    )
    {
      return ContactFilterVisible(obj);
    }

    private int EmployeeSortComparer(
      ContactState x, 
      ContactState y
    )
    {
      // Compare by name; a null FullName on the left side throws.
      return x.FullName.CompareTo(y.FullName);
    }

    /// <summary>
    /// Hooks rows as they are added and unhooks them as they go, so removed rows stop recomputing
    /// the totals. A Reset from Clear carries no OldItems, so rows cleared this way keep their
    /// handler.
    /// </summary>
    private void EmployeeStates_CollectionChanged(
      object sender, 
      System.Collections.Specialized.NotifyCollectionChangedEventArgs e
    )
    {
      if (e.OldItems != null)
      {
        foreach (object lo in e.OldItems)
        {
          ((ContactState)lo).PropertyChanged -= EmployeeStatePropertyChanged;
        }
      }

      if (e.NewItems != null)
      {
        foreach (object lo in e.NewItems)
        {
          ((ContactState)lo).PropertyChanged += EmployeeStatePropertyChanged;
        }
      }
    }

    private void EmployeeStatePropertyChanged(
      object sender, 
      PropertyChangedEventArgs e
    )
    {
      // Only the tick state changes the counts; date and name changes are ignored here.
      if (e.PropertyName == nameof(ContactState.Evacuated))
      {
        UpdateTotals();
      }
    }

    /// <summary>
    /// Polls every ten seconds until the page disappears. The flag is checked again after the delay
    /// so a closed page makes no further request.
    /// </summary>
    private async void StartUpdateTimer()
    {
      try
      {
        while (_pageActive)
        {
          await Task.Delay(TimeSpan.FromSeconds(10));

          if (!_pageActive)
          {
            return;
          }

          try
          {
            ApiEvacState loEvacState = await ServerInterface.Api.EvacuationGetStateAsync();

            UpdateEvacuationDisplayState(loEvacState);
          }
          catch
          {
            // Ignore and retry later - don't log or alert user, could get annoying
          }
        }
      }
      catch
      {
        // Ignore errors arising from the page tearing down while we're loading data
      }
    }

    private async void PopulateData()
    {
      try
      {
        SetLoadingRunning("Loading employees...");

        ApiEvacState loEvacState = await ServerInterface.Api.EvacuationGetStateAsync();

        UpdateEvacuationDisplayState(loEvacState);
      }
      catch (Exception loEx)
      {
        await DisplayAlertAsync("Error", loEx.Message, "OK");
      }
      finally
      {
        SetLoadingComplete();
      }
    }

    private async void DoStartStopEvacuation()
    {
      try
      {
        if (EvacuationActive)
        {
          if (await DisplayAlertAsync("Stop Evacuation", "Are you sure you want to stop this evacuation?", "Yes", "No"))
          {
            // The server has no evacuation left, so null clears the header and every row.
            await ServerInterface.Api.EvacuationEndAsync(employee?.ID);

            UpdateEvacuationDisplayState(null);
          }
        }
        else
        {
          if (await DisplayAlertAsync("Start Evacuation", "Are you sure you want to start a new evacuation?", "Yes", "No"))
          {
            ApiEvacState loEvacState = await ServerInterface.Api.EvacuationStartAsync(employee?.ID);

            UpdateEvacuationDisplayState(loEvacState);
          }
        }
      }
      catch (Exception loEx)
      {
        await DisplayAlertAsync("Error", $"There was an error starting or stopping this evacuation.\r\n\r\n{loEx.GetType().Name}: {loEx.Message}", "OK");
      }
    }

    /// <summary>
    /// The row flips before the server replies; the server state that comes back replaces it, so a
    /// rejected change reverts on the next update.
    /// </summary>
    private void DoToggleEvacuated(ContactState state)
    {
      // Immediately update the UI
      state.Evacuated = !state.Evacuated;

      // Send the change to the backend
      SetContactEvacState(state.ContactID, state.Evacuated);
    }

    private void SetContactEvacState(long contactId, bool evacuated)
    {
      lock (_incomingChanges)
      {
        _incomingChanges.Add(new ApiEvacStateSetContact
        {
          ContactID = contactId,
          Evacuated = evacuated
        });
      }

      DispatchUpdates();
    }

    /// <summary>
    /// Moves all taps into the pending list, then sends the whole list. With nothing pending it
    /// only refreshes. Example: taps on, off, on for contact 7 become one entry, Evacuated true.
    /// </summary>
    private async void DispatchUpdates()
    {
      Dictionary<long, ApiEvacStateSetContact> loChangesToDispatchById;
      List<ApiEvacStateSetContact>             loDispatching;

      // Block until we can write to the incoming changes list
      lock (_incomingChanges)
      {
        // Block until we can write to the change dispatch list
        lock (_changesToDispatch)
        {
          // Build the current mapping so we can match up new changes
          loChangesToDispatchById = _changesToDispatch
            .ToDictionary(c => c.ContactID);

          // Process all incoming changes
          foreach (var loChange in _incomingChanges)
          {
            // See if we already have a queued set command for this employee and update it instead
            if (loChangesToDispatchById.TryGetValue(loChange.ContactID, out ApiEvacStateSetContact loAlreadyQueued))
            {
              loAlreadyQueued.Evacuated             = loChange.Evacuated;
            }
            else
            {
              // Add it as a new set command
              ApiEvacStateSetContact loToQueue    = new ApiEvacStateSetContact
              {
                ContactID = loChange.ContactID,
                Evacuated = loChange.Evacuated
              };

              loChangesToDispatchById.Add(loToQueue.ContactID, loToQueue);
              _changesToDispatch.Add(loToQueue);
            }
          }

          // Empty out the incoming changes
          _incomingChanges.Clear();

          // A copy is sent, so a dispatch started by another tap while this request runs queues
          // its changes without touching the ones on their way
          loDispatching = _changesToDispatch
            .Select(c => new ApiEvacStateSetContact { ContactID = c.ContactID, Evacuated = c.Evacuated })
            .ToList();
        }
      }

      try
      {
        ApiEvacState loEvacState;

        if (loDispatching.Count > 0)
        {
          loEvacState = await ServerInterface.Api.EvacuationSetContactStatesAsync(Employee?.ID, loDispatching);
        }
        else
        {
          loEvacState = await ServerInterface.Api.EvacuationGetStateAsync();
        }

        // After the server accepts them, clear only the changes sent; one queued since stays pending
        lock (_changesToDispatch)
        {
          _changesToDispatch.RemoveAll(c => loDispatching.Any(d => d.ContactID == c.ContactID && d.Evacuated == c.Evacuated));
        }

        UpdateEvacuationDisplayState(loEvacState);
      }
      catch
      {
        // Queued changes stay pending and are sent with the next dispatch
        // Don't report or log, could get annoying
        return;
      }
    }

    /// <summary>
    /// Makes the rows match the server set: update matching ContactIDs in place, add new ones,
    /// remove those absent. Null means no evacuation: the header resets and every row is removed.
    /// </summary>
    private void UpdateEvacuationDisplayState(
      ApiEvacState evacState
    )
    {
      Dictionary<long, ContactState>      loCurStateById;
      Dictionary<long, ApiEvacStateContact> loIncomingStateById;
      List<ContactState>                  loToRemove       = new List<ContactState>();

      // Update the "current" state of this division's evacuation
      EvacuationActive            = evacState?.Active ?? false;
      // MinValue stands for "not started" when there is no state.
      EvacuationStartedDateUtc    = evacState?.StartedDateUtc ?? DateTime.MinValue;
      EvacuationStartedBy         = evacState?.StartedByFullName;

      // CRITICALLY IMPORTANT that we limit writes to _employeeStates, since its used as the data
      // source for a UI list that's updated on the main thread. If we don't keep it consistent
      // while doing partial updates, weird UI glitches and potential crashes can occur. This will block
      // until its safe to write to the collection.
      _employeeStateUpdateMutex.WaitOne();
      try
      {
        if (evacState != null)
        {
          // Build a mapping of incoming employee states so we can compare the current state
          // with the incoming update. Also starts to catch any errant duplicates in the update.
          loIncomingStateById = evacState
            .Contacts
            .ToDictionary(s => s.ContactID);

          // Build the known state
          loCurStateById = _employeeStates
            .ToDictionary(s => s.ContactID);

          // Update the UI atomically so we don't race with its update thread
          foreach (ApiEvacStateContact loState in evacState.Contacts)
          {
            // If we already have this employee and their state, update it in place
            if (loCurStateById.TryGetValue(loState.ContactID, out ContactState loExisting))
            {
              // Setting Evacuated raises PropertyChanged, which recomputes the totals for each
              // changed row; the call after the loop covers adds and removes.
              loExisting.Evacuated                    = loState.Evacuated;
              loExisting.EvacuatedMarkedByID          = loState.EvacuatedMarkedByID;
              loExisting.EvacuatedDateUtc             = loState.EvacuatedDateUtc;
              loExisting.EvacuatedMarkedByFullName    = loState.EvacuatedMarkedByFullName;
            }
            else
            {
              // Add a new state entry - this wont be more than max-employees long
              loExisting                              = new ContactState(loState);
              loCurStateById.Add(loState.ContactID, loExisting);
              _employeeStates.Add(loExisting);
            }
          }

          // Pull out anyone who wasn't referenced in the incoming set
          foreach (ContactState loState in _employeeStates)
          {
            if (!loIncomingStateById.ContainsKey(loState.ContactID))
            {
              loToRemove.Add(loState);
            }
          }

          foreach (ContactState loState in loToRemove)
          {
            _employeeStates.Remove(loState);
          }
        }
        else
        {
          _employeeStates.Clear();
        }
      }
      finally
      {
        _employeeStateUpdateMutex.ReleaseMutex();
      }

      UpdateTotals();
    }

    private bool ContactFilterVisible(
      ContactState contact
    )
    {
      switch (FilterMode)
      {
        case FilterModeEnum.All:
          return true;

        case FilterModeEnum.Evacuated:
          return contact.Evacuated;

        case FilterModeEnum.NotEvacuated:
          return !contact.Evacuated;

        // Unknown modes hide every row.
        default:
          return false;
      }
    }

    /// <summary>
    /// Counts every row, ignoring the filter, so the totals stay the same when FilterMode changes.
    /// </summary>
    private void UpdateTotals()
    {
      int lnEvacuated = 0;
      int lnRemaining = 0;

      foreach (ContactState state in _employeeStates)
      {
        if (state.Evacuated)
        {
          ++lnEvacuated;
        }
        else
        {
          ++lnRemaining;
        }
      }

      TotalEvacuated        = lnEvacuated;
      TotalRemaining        = lnRemaining;
    }
  }
}
