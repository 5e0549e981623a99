/*
 * Exercises job selection from Select Action in three modes that depend on the logged-on employee.
 * The modes are a plain job list (single or multi-select), a cost-code step after the jobs, and
 * phase mode with per-type buttons and a four-digit phase code. OpenJobs starts AppOnDevice, lets
 * a test preset the employee record, logs on and opens Jobs. Running then reads back the jobs the
 * server lists for that employee. Barcodes are fed in with Say, and an add-or-replace prompt
 * appears here when the employee already has running jobs.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TimeAndAttendance.Controls;
using TimeAndAttendance.Helpers;
using TimeManagerWebClient.Enums;
using TimeManagerWebClient.Models;
using Xamarin.Forms;
using Xunit;

namespace TimeAndAttendance.Tests
{
    /// <summary>
    /// Job selection in job-only, cost-code and phase mode.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Logs the employee on and opens Jobs, waiting for strWaitFor.
        /// </summary>
        private static AppOnDevice OpenJobs(string strCode, string strWaitFor = "J100", Action<AppOnDevice> actBefore = null)
        {
            // The caller owns the returned AppOnDevice and must dispose it; actBefore runs after
            // Start but before logon, so its changes shape the page that the logon opens.
            AppOnDevice aodApp = new AppOnDevice().SetUp().Start();
            actBefore?.Invoke(aodApp);
            aodApp.LogOn(strCode);
            aodApp.Do("tap", "[button] Jobs");
            aodApp.WaitFor(strWaitFor);
            return aodApp;
        }

        /// <summary>
        /// Returns an array snapshot of the server's running jobs, so indexing, Single and Last
        /// work on a fixed list.
        /// </summary>
        private static ApiJobDetails[] Running(AppOnDevice aodApp, string strCode) => aodApp.Employee(strCode).RunningJobs.ToArray();

        [Fact]
        public void APickedJobStartsWithSelect()
        {
            using AppOnDevice aodApp = OpenJobs("1001", "J200 | Office refurbishment");
            // Select stays disabled until a job is tapped.
            Assert.Contains("[button] Select (disabled)", aodApp.Read());
            aodApp.Do("tap", "J100");
            aodApp.Do("tap", "J200");
            // Employee 1001 selects one job at a time: tapping J200 after J100 removes J100's
            // marker, so only job 2 starts.
            Assert.DoesNotContain("* J100", aodApp.Read());
            aodApp.Do("tap", "[button] Select");

            aodApp.WaitFor("Job started successfully.");
            Assert.Equal(new[] { 2 }, Running(aodApp, "1001").Select(j => j.JobID));
            Assert.Equal(JobTypeEnum.Job, Running(aodApp, "1001")[0].JobType);
            // Starting a job also starts a shift for an employee who was off shift.
            Assert.True(aodApp.Employee("1001").OnShift);
        }

        [Fact]
        public void MultiJobSelectsSeveralAndRecentShowsThem()
        {
            using AppOnDevice aodApp = OpenJobs("1002", "J200");
            aodApp.Do("tap", "J100");
            aodApp.Do("tap", "J300");
            aodApp.Do("tap", "[button] Select");
            aodApp.WaitFor("Job started successfully.");
            // Employee 1002 can select several jobs, so both taps stay selected and jobs 1 and 3
            // start together.
            Assert.Equal(new[] { 1, 3 }, Running(aodApp, "1002").Select(j => j.JobID));

            aodApp.LogOn("1002");
            aodApp.Do("tap", "[button] Jobs");
            aodApp.WaitFor("J200");
            // Turning the switch on limits the list to recent jobs; J300 was just started and
            // stays, while J200 was never used and disappears.
            aodApp.Do("toggle", "[switch] off");
            string strScreen = aodApp.WaitFor("[switch] on");
            Assert.DoesNotContain("J200", strScreen);
            Assert.Contains("J300", strScreen);
        }

        [Fact]
        public void TheJobListMarksTheSelectedJobsAndKeepsOneWhenMultiSelectGoesOff()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();
            aodApp.Screen.Loop.Invoke(() =>
            {
                ApiJob ajFirst = new ApiJob { ID = 1, Code = "J100" }, ajSecond = new ApiJob { ID = 2, Code = "J200" };
                // with no selection list bound, a tap and a cleared source change nothing
                JobSelector jsUnbound = new JobSelector { JobsSource = new ObservableCollection<ApiJob> { ajFirst } };
                jsUnbound.FindByName<ListView>("lvJobs").NotifyRowTapped(0);
                jsUnbound.JobsSource.Clear();

                // jobs selected before the list is given are marked, and a tap takes one off
                ObservableCollection<ApiJob> ocSelected = new ObservableCollection<ApiJob> { ajFirst, ajSecond };
                JobSelector jsJobs = new JobSelector { SelectedJobs = ocSelected, MultiSelect = true, JobsSource = new ObservableCollection<ApiJob> { ajFirst, ajSecond } };
                ListView lvJobs = jsJobs.FindByName<ListView>("lvJobs");
                Assert.All(lvJobs.ItemsSource.Cast<SelectableJob>(), sjJob => Assert.True(sjJob.Selected));
                // In multi-select mode, tapping an already selected row removes its job from the
                // bound collection itself, leaving only ajFirst.
                lvJobs.NotifyRowTapped(1);
                Assert.Equal(new[] { ajFirst }, ocSelected);

                // With two jobs selected again, switching MultiSelect off must cut the list down
                // to its first entry rather than empty it.
                ocSelected.Add(ajSecond);
                jsJobs.MultiSelect = false;
                Assert.Equal(new[] { ajFirst }, ocSelected);
                return true;
            });
        }

        [Fact]
        public void AScannedJobBarcodeStartsThatJob()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            aodApp.LogOn("1001");
            aodApp.Do("tap", "[button] Jobs");
            aodApp.Do("tap", "[button] Scan");
            aodApp.WaitFor("Scan job barcode now.");
            // An unknown barcode raises an alert that must be dismissed with ok before Scan can be
            // tapped again.
            aodApp.Say("scan NOT-A-JOB");
            aodApp.WaitFor("ALERT Error: Job was not found for this barcode.");
            aodApp.Say("ok");

            aodApp.Do("tap", "[button] Scan");
            aodApp.WaitFor("Scan job barcode now.");
            // JOB-J200 resolves to job 2, the one listed as J200, and a match starts it without
            // Select.
            aodApp.Say("scan JOB-J200");

            aodApp.WaitFor("Job started successfully.");
            Assert.Equal(new[] { 2 }, Running(aodApp, "1001").Select(j => j.JobID));
        }

        [Theory]
        [InlineData("Add to Existing", new[] { 1, 2 })]
        [InlineData("Replace Existing", new[] { 2 })]
        public void RunningJobsAreAddedToOrReplaced(string strButton, int[] aintJobs)
        {
            using AppOnDevice aodApp = OpenJobs("1001", "J200", a => { a.Employee("1001").OnShift = true; a.Employee("1001").RunningJobs.Add(new ApiJobDetails { JobID = 1 }); });
            aodApp.Do("tap", "J200");
            aodApp.Do("tap", "[button] Select");
            aodApp.WaitFor("replace your current jobs");
            // Cancel on that prompt returns to Job Select with the tap kept, so Select can be
            // tapped again without picking J200 anew.
            aodApp.Do("tap", "[button] Cancel");
            aodApp.WaitFor("== Job Select ==");
            aodApp.Do("tap", "[button] Select");
            aodApp.WaitFor("replace your current jobs");
            // Add to Existing keeps job 1 beside job 2, while Replace Existing leaves only job 2,
            // as the InlineData rows expect.
            aodApp.Do("tap", strButton);

            aodApp.WaitFor("Job started successfully.");
            Assert.Equal(aintJobs, Running(aodApp, "1001").Select(j => j.JobID));
        }

        [Fact]
        public void JobsThatStartAShiftAskForTheDepartment()
        {
            using AppOnDevice aodApp = OpenJobs("1004");
            aodApp.Do("tap", "J100");
            aodApp.Do("tap", "[button] Select");
            aodApp.WaitFor("Select a department below");
            // No department is tapped, yet department 2 is recorded, so the list opens with one
            // already chosen.
            aodApp.Do("tap", "[button] Select");

            aodApp.WaitFor("Job started successfully.");
            Assert.Equal(2, aodApp.Employee("1004").ShiftDepartmentID);
        }

        [Fact]
        public void JobsSoonAfterTheLastShiftAreRefused()
        {
            using AppOnDevice aodApp = OpenJobs("1001", "J100", a => { a.Employee("1001").LastShiftEndUtc = DateTime.UtcNow; });
            aodApp.Do("tap", "J100");
            aodApp.Do("tap", "[button] Select");

            aodApp.WaitFor("ALERT Error: You cannot start a new shift so soon");
            Assert.Empty(Running(aodApp, "1001"));
        }

        [Fact]
        public void CostCodeModeStartsTheJobsWithThePickedCostCode()
        {
            using AppOnDevice aodApp = OpenJobs("1006");
            aodApp.Do("tap", "J100");
            // Employee 1006 uses cost-code mode: Next leads to the cost-code list instead of
            // starting the jobs.
            aodApp.Do("tap", "[button] Next");
            aodApp.WaitFor("Materials");
            aodApp.Do("tap", "Materials");
            aodApp.Do("tap", "[button] Start");

            aodApp.WaitFor("Job started successfully.");
            ApiJobDetails ajdJob = Running(aodApp, "1006").Single();
            Assert.Equal(1, ajdJob.JobID);
            // Materials carries external ID 20, and its own ID must match the second entry in
            // Server.Data.CostCodes.
            Assert.Equal(20, ajdJob.ExternalCostCodeID);
            Assert.Equal(aodApp.Server.Data.CostCodes[1].ID, ajdJob.CyrofenCostCodeID);
        }

        [Fact]
        public void AScannedCostCodeBarcodeStartsTheJobsWithIt()
        {
            using AppOnDevice aodApp = OpenJobs("1006");
            aodApp.Do("tap", "J100");
            aodApp.Do("tap", "[button] Next");
            aodApp.WaitFor("Materials");
            aodApp.Do("tap", "[button] Scan");
            aodApp.Say("scan CC-99");
            aodApp.WaitFor("ALERT Error: Cost code was not found for this barcode.");
            aodApp.Say("ok");
            aodApp.Do("tap", "[button] Scan");
            // CC-10 resolves to the cost code with external ID 10, and a match starts the jobs at
            // once without tapping Start.
            aodApp.Say("scan CC-10");

            aodApp.WaitFor("Job started successfully.");
            Assert.Equal(10, Running(aodApp, "1006").Single().ExternalCostCodeID);
        }

        [Fact]
        public void PhaseModeJobTypesFollowTheLogOnAndStopJobsStopsAll()
        {
            using AppOnDevice aodApp = OpenJobs("1003", "[button] Workshop Job", a => { a.Employee("1003").JobTypes.Remove(JobTypeEnum.Travel); });
            string strScreen = aodApp.Read();
            Assert.Contains("[button] Travel Job (disabled)", strScreen);
            Assert.Contains("[button] Site Job\n", strScreen);
            // Stop Jobs clears all of employee 1003's running jobs, as the empty list after the
            // message shows.
            aodApp.Do("tap", "[button] Stop Jobs");

            aodApp.WaitFor("Jobs stopped successfully.");
            Assert.Empty(Running(aodApp, "1003"));
        }

        [Fact]
        public void APhaseJobFromTheListNeedsAFourDigitPhase()
        {
            using AppOnDevice aodApp = OpenJobs("1003", "[button] Workshop Job");
            aodApp.Do("tap", "[button] Workshop Job");
            aodApp.WaitFor("J300");
            aodApp.Do("tap", "J300");
            aodApp.Do("tap", "[button] Next");
            aodApp.WaitFor("Enter phase code");
            // Three digits keep Start disabled, and the fourth digit enables it.
            aodApp.Do("type", "Phase code", "042");
            Assert.Contains("[button] Start (disabled)", aodApp.Read());
            aodApp.Do("type", "Phase code", "0420");
            aodApp.Do("tap", "[button] Start");
            aodApp.WaitFor("replace your current jobs");
            // Employee 1003 already has running jobs, so the add-or-replace prompt comes up before
            // the job starts.
            aodApp.Do("tap", "Add to Existing");

            aodApp.WaitFor("Job started successfully.");
            ApiJobDetails ajdJob = Running(aodApp, "1003").Last();
            // Phase 0420 resolves to the Fabrication phase of job 3, and the job type follows the
            // Workshop button that opened the list.
            Assert.Equal((3, JobTypeEnum.Workshop, "C-77 Riverside Bridge", "Fabrication"), (ajdJob.JobID, ajdJob.JobType.Value, ajdJob.CaldevanContractName, ajdJob.CaldevanPhaseName));
        }

        [Fact]
        public void AScannedPhaseJobTakesAScannedPhase()
        {
            using AppOnDevice aodApp = OpenJobs("1003", "[button] Workshop Job");
            aodApp.Do("tap", "[button] Site Job");
            aodApp.WaitFor("J300");
            aodApp.Do("tap", "[button] Scan");
            aodApp.Say("scan JOB-J300");
            aodApp.WaitFor("Enter phase code");
            aodApp.Do("tap", "[button] Scan");
            // A scanned phase goes through the same lookup as a typed one: 0430 gives Erection,
            // and the Site button sets the type.
            aodApp.Say("scan 0430");
            aodApp.WaitFor("replace your current jobs");
            aodApp.Do("tap", "Add to Existing");

            aodApp.WaitFor("Job started successfully.");
            ApiJobDetails ajdJob = Running(aodApp, "1003").Last();
            Assert.Equal((3, JobTypeEnum.Site, "Erection"), (ajdJob.JobID, ajdJob.JobType.Value, ajdJob.CaldevanPhaseName));
        }

        [Fact]
        public void AJobWithoutPhasesStartsAtOnce()
        {
            using AppOnDevice aodApp = OpenJobs("1003", "[button] Workshop Job");
            aodApp.Do("tap", "[button] Travel Job");
            aodApp.WaitFor("J100");
            aodApp.Do("tap", "J100");
            // J100 has no phases, so Next skips the phase step and goes straight to the prompt.
            aodApp.Do("tap", "[button] Next");
            aodApp.WaitFor("replace your current jobs");
            aodApp.Do("tap", "Replace Existing");

            aodApp.WaitFor("Job started successfully.");
            Assert.Equal((1, JobTypeEnum.Travel), (Running(aodApp, "1003").Single().JobID, Running(aodApp, "1003").Single().JobType.Value));
        }
    }
}
