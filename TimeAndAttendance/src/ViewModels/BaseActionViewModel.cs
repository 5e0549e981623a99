/*
 * Shared action methods for pages that record attendance events. Each Perform* method sets a
 * loading message, reads the last known GPS location, and sends the call to ServerInterface.Api
 * with the device name and employee ID. On success it goes to LogonView with a status text. Start
 * shift, end shift and select jobs branch on a result enum and push a picker page carrying the
 * original request when the server needs more data. None of them clears the loading state, so
 * callers such as ActionSelectViewModel do that in finally.
 */
using System;
using System.Threading.Tasks;
using TimeAndAttendance.Server;
using TimeAndAttendance.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TimeAndAttendance.ViewModels
{
    public class BaseActionViewModel : BaseViewModel
    {
        public async Task PerformStartShift(StartShiftRequest ssrRequest)
        {
            this.SetLoadingRunning("Starting shift...");
            Location locGpsLoc = await this.GetGpsCoords();
            // Department?.ID and the coordinates go as null when absent, so a missing GPS fix does
            // not stop the request.
            TimeManagerWebClient.Enums.StartShiftResultEnum sterResult = await ServerInterface.Api.ActionStartShiftAsync(AppSettings.DeviceName, ssrRequest.Employee.ID, ssrRequest.Department?.ID, locGpsLoc?.Latitude, locGpsLoc?.Longitude);
            // Success returns to the log-on page. NeedDepartment pushes a picker that gets
            // the same request back, presumably so it can be sent again with a department.
            switch (sterResult)
            {
                case TimeManagerWebClient.Enums.StartShiftResultEnum.Success:
                    this.AsRoot<LogonView>(new LogonViewModel.Status("Start shift successful."));
                    break;
                // ShiftTooSoon only shows an alert and stays on the current page.
                case TimeManagerWebClient.Enums.StartShiftResultEnum.ShiftTooSoon:
                    await this.DisplayAlertAsync("Error", "You cannot start a new shift so soon after completing a previous shift.", "OK");
                    break;
                case TimeManagerWebClient.Enums.StartShiftResultEnum.NeedDepartment:
                    await this.PushPageAsync<SelectDepartmentView>(new SelectDepartmentViewModel.InitData(ssrRequest));
                    break;
                // Any other result shows an alert rather than throwing.
                default:
                    await this.DisplayAlertAsync("Error", "Server returned an invalid response.", "OK");
                    break;
            }
        }

        public async Task PerformEndShift(EndShiftRequest esrRequest)
        {
            this.SetLoadingRunning("Ending shift...");
            Location locGpsLoc = await this.GetGpsCoords();
            TimeManagerWebClient.Enums.EndShiftResultEnum eresResult = await ServerInterface.Api.ActionEndShiftAsync(AppSettings.DeviceName, esrRequest.Employee.ID, esrRequest.AbsentType?.ID, locGpsLoc?.Latitude, locGpsLoc?.Longitude);
            switch (eresResult)
            {
                case TimeManagerWebClient.Enums.EndShiftResultEnum.Success:
                    this.AsRoot<LogonView>(new LogonViewModel.Status("End shift successful."));
                    break;
                // NeedAbsentType asks for an absent type and passes the request on so the end-shift can
                // be repeated with it.
                case TimeManagerWebClient.Enums.EndShiftResultEnum.NeedAbsentType:
                    await this.PushPageAsync<SelectAbsentTypeView>(new SelectAbsentTypeViewModel.InitData(esrRequest));
                    break;
                default:
                    await this.DisplayAlertAsync("Error", "Server returned an invalid response.", "OK");
                    break;
            }
        }

        public async Task PerformStartBreak(TimeManagerWebClient.Models.ApiEmployee aeEmployee)
        {
            this.SetLoadingRunning("Starting break...");
            Location locGpsLoc = await this.GetGpsCoords();
			// No result is checked here; any exception from the call propagates to the caller
			// before AsRoot runs.
			await ServerInterface.Api.ActionStartBreakAsync(AppSettings.DeviceName, aeEmployee.ID, locGpsLoc?.Latitude, locGpsLoc?.Longitude);
            this.AsRoot<LogonView>(new LogonViewModel.Status("Start break successful."));
        }

        public async Task PerformEndBreak(TimeManagerWebClient.Models.ApiEmployee aeEmployee)
        {
            this.SetLoadingRunning("Ending break...");
            Location locGpsLoc = await this.GetGpsCoords();
            await ServerInterface.Api.ActionEndBreakAsync(AppSettings.DeviceName, aeEmployee.ID, locGpsLoc?.Latitude, locGpsLoc?.Longitude);
            this.AsRoot<LogonView>(new LogonViewModel.Status("End break successful."));
        }

        public async Task PerformSelectJobs(SelectJobsRequest sjrRequest)
        {
            this.SetLoadingRunning("Starting jobs...");
            Location locGpsLoc = await this.GetGpsCoords();
            TimeManagerWebClient.Enums.SelectJobsResultEnum sjresResult = await ServerInterface.Api.ActionSelectJobsAsync(AppSettings.DeviceName, sjrRequest.Employee.ID, sjrRequest.Department?.ID, sjrRequest.AddToExisting, sjrRequest.Jobs, locGpsLoc?.Latitude, locGpsLoc?.Longitude);
            switch (sjresResult)
            {
                case TimeManagerWebClient.Enums.SelectJobsResultEnum.Success:
                    this.AsRoot<LogonView>(new LogonViewModel.Status("Job started successfully."));
                    break;
                case TimeManagerWebClient.Enums.SelectJobsResultEnum.ShiftTooSoon:
                    await this.DisplayAlertAsync("Error", "You cannot start a new shift so soon after completing a previous shift.", "OK");
                    break;
                case TimeManagerWebClient.Enums.SelectJobsResultEnum.NeedDepartment:
                    await this.PushPageAsync<SelectDepartmentView>(new SelectDepartmentViewModel.InitData(sjrRequest));
                    break;
                // NeedAddOrReplace pushes a query page holding the same request.
                case TimeManagerWebClient.Enums.SelectJobsResultEnum.NeedAddOrReplace:
                    await this.PushPageAsync<QueryAddOrReplaceView>(new QueryAddOrReplaceViewModel.InitData(sjrRequest));
                    break;
                // Unlike start and end shift, an unknown result throws ApplicationException here,
                // so callers must handle it.
                default:
                    throw new ApplicationException("Server retruned an invalid response.");
            }
        }

        public async Task PerformStopAllJobs(TimeManagerWebClient.Models.ApiEmployee aeEmployee)
        {
            this.SetLoadingRunning("Stopping jobs...");
            Location locGpsLoc = await this.GetGpsCoords();
            await ServerInterface.Api.ActionStopAllJobsAsync(AppSettings.DeviceName, aeEmployee.ID, locGpsLoc?.Latitude, locGpsLoc?.Longitude);
            this.AsRoot<LogonView>(new LogonViewModel.Status("Jobs stopped successfully."));
        }

        public async Task PerformMarkAbsent(MarkAbsentRequest marRequest)
        {
            // With an AbsentType the absence is sent at once. Without one, the absent-type picker
            // is pushed with the request and no loading message is set.
            if (marRequest.AbsentType != null)
            {
                this.SetLoadingRunning("Marking absent...");
                Location locGpsLoc = await this.GetGpsCoords();
                await ServerInterface.Api.ActionMarkAbsentAsync(AppSettings.DeviceName, marRequest.Employee.ID, marRequest.AbsentType.ID, locGpsLoc?.Latitude, locGpsLoc?.Longitude);
                this.AsRoot<LogonView>(new LogonViewModel.Status("Absentee successful."));
            }
            else
            {
                await this.PushPageAsync<SelectAbsentTypeView>(new SelectAbsentTypeViewModel.InitData(marRequest));
            }
        }

        public async Task PerformGoOnSite(TimeManagerWebClient.Models.ApiEmployee aeEmployee)
        {
            this.SetLoadingRunning("Going On-Site...");
            Location locGpsLoc = await this.GetGpsCoords();
			await ServerInterface.Api.ActionGoOnSite(AppSettings.DeviceName, aeEmployee.ID, locGpsLoc?.Latitude, locGpsLoc?.Longitude);
            this.AsRoot<LogonView>(new LogonViewModel.Status("Went On-Site."));
        }

        public async Task PerformGoOffSite(TimeManagerWebClient.Models.ApiEmployee aeEmployee)
        {
            this.SetLoadingRunning("Going Off-Site...");
            Location locGpsLoc = await this.GetGpsCoords();
			await ServerInterface.Api.ActionGoOffSite(AppSettings.DeviceName, aeEmployee.ID, locGpsLoc?.Latitude, locGpsLoc?.Longitude);
            this.AsRoot<LogonView>(new LogonViewModel.Status("Went Off-Site."));
        }

		/// <summary>
		/// Uses the cached last known location, not a fresh fix. A missing location gives null, and
		/// any exception is swallowed and also gives null, so callers send null latitude and
		/// longitude instead of failing.
		/// </summary>
		private async Task<Location> GetGpsCoords()
		{
			try { return await Geolocation.GetLastKnownLocationAsync(); }
			catch { return null; }
		}
	}
}
