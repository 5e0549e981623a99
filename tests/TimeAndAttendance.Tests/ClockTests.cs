/*
 * Drives the Select Action page through an AppOnDevice that each test sets up and starts. A test
 * logs an employee on by code, taps buttons and waits for screen text, then checks the employee
 * record the server holds. Some tests first preset that record (OnShift, ShiftStartUtc,
 * LastShiftEndUtc) to decide which buttons are enabled and which follow-up page appears. A success
 * ends on a status message, while a refusal shows as an ALERT with the server's text.
 */
using System;
using System.IO;
using Xunit;

namespace TimeAndAttendance.Tests
{
    /// <summary>
    /// The clock actions on Select Action, and the pages they ask more from.
    /// </summary>
    public class ClockTests
    {
        [Fact]
        public void TheButtonsFollowTheEmployeesState()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            // Employee 1003 starts on shift and on site but not on a break, so only End Shift,
            // Start Break and Sign Out Of Site are enabled.
            string strScreen = aodApp.LogOn("1003");

            Assert.Contains("[button] Start Shift (disabled)", strScreen);
            // The trailing newline tells an enabled button apart from a disabled one, whose line
            // also holds the plain label followed by "(disabled)".
            Assert.Contains("[button] End Shift\n", strScreen);
            Assert.Contains("[button] Start Break\n", strScreen);
            Assert.Contains("[button] End Break (disabled)", strScreen);
            Assert.Contains("[button] Mark Absent (disabled)", strScreen);
            Assert.Contains("[button] Book Leave (disabled)", strScreen);
            Assert.Contains("[button] Sign In To Site (disabled)", strScreen);
            Assert.Contains("[button] Sign Out Of Site\n", strScreen);
        }

        [Fact]
        public void StartShiftStartsItAndReturnsToLogOn()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();
            TextWriter twConsole = Console.Out;
            StringWriter swLog = new StringWriter();
            // Output is redirected to swLog so the logged shift start, GPS fix included, can be
            // asserted; the original writer is put back as soon as the success message appears.
            Console.SetOut(swLog);

            // The GPS fix is given before the tap so that the shift start carries 51.5,-0.12 into
            // the log line.
            aodApp.Say("gps 51.5 -0.12");
            aodApp.LogOn("1001");
            aodApp.Do("tap", "[button] Start Shift");

            aodApp.WaitFor("Start shift successful.");
            Console.SetOut(twConsole);
            Assert.True(aodApp.Employee("1001").OnShift);
            Assert.Contains("Alice Adams started a shift in department", swLog.ToString());
            Assert.Contains(" at 51.5,-0.12", swLog.ToString());
        }

        [Fact]
        public void AShiftSoonAfterTheLastIsRefused()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();
            // An end time of now puts the next start inside the server's minimum gap, so the start
            // is refused and OnShift stays false.
            aodApp.Employee("1001").LastShiftEndUtc = DateTime.UtcNow;

            aodApp.LogOn("1001");
            aodApp.Do("tap", "[button] Start Shift");

            aodApp.WaitFor("ALERT Error: You cannot start a new shift so soon");
            Assert.False(aodApp.Employee("1001").OnShift);
        }

        [Fact]
        public void AShiftThatNeedsADepartmentStartsInTheChosenOne()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            aodApp.LogOn("1004");
            aodApp.Do("tap", "[button] Start Shift");
            string strScreen = aodApp.WaitFor("Select a department below");
            Assert.Contains("* Site Services", strScreen);
            Assert.DoesNotContain("Archived", strScreen);

            // Cancelling the department list first shows it returns to Select Action without
            // starting anything; the second attempt then picks Office.
            aodApp.Do("tap", "[button] Cancel");
            aodApp.WaitFor("Select the action");
            aodApp.Do("tap", "[button] Start Shift");
            aodApp.WaitFor("Select a department below");
            aodApp.Do("tap", "Office");
            aodApp.Do("tap", "[button] Select");

            aodApp.WaitFor("Start shift successful.");
            // Office is the department with ID 3, and the started shift must record it.
            Assert.Equal(3, aodApp.Employee("1004").ShiftDepartmentID);
        }

        [Fact]
        public void AnEarlyShiftEndEndsWithTheChosenAbsentType()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();
            // A shift that started just now makes End Shift an early end, which is what brings up
            // the absent type list.
            aodApp.Employee("1005").OnShift = true;
            aodApp.Employee("1005").ShiftStartUtc = DateTime.UtcNow;

            aodApp.LogOn("1005");
            aodApp.Do("tap", "[button] End Shift");
            string strScreen = aodApp.WaitFor("Medical Appointment");
            // Unauthorised must not be offered as a choice on this list.
            Assert.DoesNotContain("Unauthorised", strScreen);
            aodApp.Do("tap", "Medical Appointment");
            aodApp.Do("tap", "[button] Select");

            aodApp.WaitFor("End shift successful.");
            Assert.False(aodApp.Employee("1005").OnShift);
            Assert.Equal(3, aodApp.Employee("1005").AbsentTypeID);
        }

        [Fact]
        public void BreaksStartAndEnd()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            aodApp.LogOn("1003");
            aodApp.Do("tap", "[button] Start Break");
            aodApp.WaitFor("Start break successful.");
            Assert.True(aodApp.Employee("1003").OnBreak);

            aodApp.LogOn("1003");
            aodApp.Do("tap", "[button] End Break");
            aodApp.WaitFor("End break successful.");
            Assert.False(aodApp.Employee("1003").OnBreak);
        }

        [Fact]
        public void ABreakTheServerRefusesShowsItsMessage()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            aodApp.LogOn("1003");
            // The record changes after logon, so the page still enables Start Break from the state
            // it loaded, and the refusal has to come from the server.
            aodApp.Employee("1003").OnShift = false;
            aodApp.Do("tap", "[button] Start Break");

            aodApp.WaitFor("ALERT Error: You must be on shift and not on a break to start a break.");
        }

        [Fact]
        public void MarkAbsentRecordsTheChosenType()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            aodApp.LogOn("1001");
            aodApp.Do("tap", "[button] Mark Absent");
            aodApp.WaitFor("Sick");
            aodApp.Do("tap", "Sick");
            aodApp.Do("tap", "[button] Select");

            aodApp.WaitFor("Absentee successful.");
            Assert.Equal(1, aodApp.Employee("1001").AbsentTypeID);
        }

        [Fact]
        public void GoingOnAndOffSiteIsRecorded()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            aodApp.LogOn("1001");
            aodApp.Do("tap", "[button] Sign In To Site");
            aodApp.WaitFor("Went On-Site.");
            Assert.True(aodApp.Employee("1001").OnSite);

            aodApp.LogOn("1001");
            aodApp.Do("tap", "[button] Sign Out Of Site");
            aodApp.WaitFor("Went Off-Site.");
            Assert.False(aodApp.Employee("1001").OnSite);
        }

        [Fact]
        public void CancelReturnsToLogOnWithNoStatus()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            aodApp.LogOn("1001");
            aodApp.Do("tap", "[button] Cancel");

            // Waiting for the Log On header and then finding no success text shows that Cancel
            // posted no action.
            string strScreen = aodApp.WaitFor("== Log On ==");
            Assert.DoesNotContain("successful", strScreen);
        }
    }
}
