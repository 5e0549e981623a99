/*
 * Loads all employees from the server into a selectable list sorted by full name and ticks those
 * whose codes are in the saved employee filter. On Save it writes the ticked codes back as the new
 * filter. Loading starts in the constructor without being awaited, and Save stays disabled until
 * the list arrives; if loading fails, an alert is shown and the list stays null. Cancel and Save
 * both pop back to the previous page, and a screen timeout returns to the logon page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Forms;

using TimeManagerWebClient.Models;

using TimeAndAttendance.Helpers;
using TimeAndAttendance.Server;
using TimeAndAttendance.Views;

namespace TimeAndAttendance.ViewModels
{
    /// <summary>
    /// Picks the employees the staff list shows; none picked shows everyone.
    /// </summary>
    public class SettingsEmployeeFilterViewModel : BaseViewModel
    {
        public class EmployeeFilterItem : SelectableItem<ApiEmployee>
        {
            public string DisplayName => Item.FullName + " (" + Item.Code + ")";

            public EmployeeFilterItem(ApiEmployee aeEmployee) : base(aeEmployee)
            {
            }
        }

        private ObservableCollection<EmployeeFilterItem> m_ocEmployeeList;
        public ObservableCollection<EmployeeFilterItem> EmployeeList
        {
            get { return m_ocEmployeeList; }
            private set { SetValue(ref m_ocEmployeeList, value); }
        }

        public Command CancelCommand { get; }
        public Command SaveCommand { get; }

        public SettingsEmployeeFilterViewModel()
        {
            CancelCommand = new Command(DoCancel);
            // CanExecute is checked again only by the ChangeCanExecute call after the list is
            // built.
            SaveCommand = new Command(DoSave, () => EmployeeList != null);

            PopulateData();
        }

        protected override void OnScreenTimeout()
        {
            AsRoot<LogonView>(new LogonViewModel.Status("Screen timed out."));
        }

        private async void PopulateData()
        {
            try
            {
                SetLoadingRunning("Loading employees...");

                List<ApiEmployee> lstEmployees = await ServerInterface.Api.EmployeesGetAllAsync();
                string[] astrFilter = AppSettings.EmployeeFilter;

                // An empty filter ticks nobody, so saving at once keeps the filter empty and
                // everyone is shown.
                EmployeeList = new ObservableCollection<EmployeeFilterItem>(lstEmployees
                    .OrderBy(ae => ae.FullName)
                    .Select(ae => new EmployeeFilterItem(ae) { Selected = astrFilter.Contains(ae.Code) }));
                SaveCommand.ChangeCanExecute();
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

        private async void DoSave()
        {
            // Codes are saved in the listed name order; saving with none ticked stores an empty
            // array.
            AppSettings.EmployeeFilter = EmployeeList.Where(efi => efi.Selected).Select(efi => efi.Item.Code).ToArray();

            await PopPageAsync();
        }
    }
}
