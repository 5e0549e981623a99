/*
 * Covers the supervisor pages reached through LogOn on an app seeded by SetUp: the on-site list,
 * the evacuation roll call and the announcements. Each test acts through the screen text and then
 * checks the fake server's Data, such as an employee's OnSite flag, the evacuation contacts or the
 * announcement list. This ties each screen change to a server-side effect. Employee 1002 is Ben
 * Brown, who is recorded as the one marking evacuees.
 */
using System.Linq;
using Xunit;

namespace TimeAndAttendance.Tests
{
    /// <summary>
    /// The on-site list, the evacuation roll call and the announcements.
    /// </summary>
    public class SupervisorTests
    {
        [Fact]
        public void LogOffTakesTheSelectedEmployeeOffSite()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            // 1006 is on site in the seeded data, and the appearance of that row signals that the
            // list has loaded.
            aodApp.LogOn("1002");
            aodApp.Do("tap", "[button] View All On-Site");
            aodApp.WaitFor("Finn Ford | 1006");
            Assert.Contains("Carol Clark | 1003", aodApp.Read());
            // Log Off stays disabled until a row is selected.
            Assert.Contains("[button] Log Off Employee (disabled)", aodApp.Read());
            aodApp.Do("tap", "Finn Ford");
            aodApp.Do("tap", "[button] Log Off Employee");

            string strScreen = aodApp.WaitFor("Carol Clark | 1003");
            Assert.DoesNotContain("Finn Ford", strScreen);
            // The server record changes as well as the list.
            Assert.False(aodApp.Employee("1006").OnSite);

            aodApp.Do("tap", "[button] Close");
            aodApp.WaitFor("Select the action");
        }

        [Fact]
        public void AnEvacuationRollCallIsTakenAndEnded()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            aodApp.LogOn("1002");
            aodApp.Do("tap", "[button] Evacuate");
            aodApp.WaitFor("No evacuation active");
            aodApp.Do("tap", "[button] Start Evacuation");
            aodApp.WaitFor("ALERT Start Evacuation");
            aodApp.Say("yes");

            string strScreen = aodApp.WaitFor("EVACUATION ACTIVE");
            // Ben Brown, who started the evacuation, appears on a line of his own, while the
            // on-site employees show their code and status.
            Assert.Contains("Ben Brown\n", strScreen);
            Assert.Contains("Carol Clark | 1003 | Not Evacuated", strScreen);
            Assert.Contains("Finn Ford | 1006 | Not Evacuated", strScreen);

            aodApp.Do("tap", "Carol Clark");
            strScreen = aodApp.WaitFor("Carol Clark | 1003 | Evacuated");
            Assert.Contains("Evacuated:\n", strScreen);
            // The Evacuated heading is followed by a line ending in ". 1", the count after one
            // employee has been marked.
            Assert.Matches(@"Evacuated:\n\d+\. 1\n", strScreen);
            // The server records the logged-on supervisor as the one who marked Carol, ContactID
            // 3.
            Assert.Equal("Ben Brown", aodApp.Server.Data.Evacuation.Contacts.Single(c => c.ContactID == 3).EvacuatedMarkedByFullName);

            // Picking option 2 leaves only employees not yet evacuated: Carol is hidden and Finn
            // stays.
            aodApp.Do("pick", "[picker]", "2");
            strScreen = aodApp.Read();
            Assert.DoesNotContain("Carol Clark", strScreen);
            Assert.Contains("Finn Ford", strScreen);

            // another device marks Finn: the page shows it at its next refresh
            aodApp.Server.Data.Evacuation.Contacts.Single(c => c.ContactID == 6).Evacuated = true;
            // The change is made on the server only, so the wait is given a limit of 12 to cover a
            // page refresh before Remaining shows 0.
            aodApp.WaitFor("Remaining:\n10. 0", 12);

            aodApp.Do("tap", "[button] End Evacuation");
            aodApp.WaitFor("ALERT Stop Evacuation");
            aodApp.Say("yes");
            aodApp.WaitFor("No evacuation active");
            // Ending the roll call clears Active on the server.
            Assert.False(aodApp.Server.Data.Evacuation.Active);
        }

        [Fact]
        public void AnnouncementsOpenAndAreDeleted()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            aodApp.LogOn("1002");
            // Employee 1002 has no announcements, so tapping the bell with 0 keeps the action
            // page, and Cancel leaves it before the next log-on.
            aodApp.Do("tap", "[tap] \U0001F514 0");
            Assert.Contains("Select the action", aodApp.Read());
            aodApp.Do("tap", "[button] Cancel");

            aodApp.LogOn("1001");
            // 1001 has two announcements. Deleting one from the message view and one from the
            // list's context menu empties the server list and resets the bell to 0.
            aodApp.Do("tap", "[tap] \U0001F514 2");
            aodApp.WaitFor("Tap a message to open it");
            aodApp.Do("tap", "Toolbox talk");
            aodApp.WaitFor("== View Message ==");
            aodApp.Do("tap", "[button] Delete");

            string strScreen = aodApp.WaitFor("Tap a message to open it");
            Assert.DoesNotContain("Toolbox talk", strScreen);
            aodApp.Do("tap", "[button] Close");
            aodApp.Do("tap", "[tap] \U0001F514 1");
            aodApp.WaitFor("Tap a message to open it");
            aodApp.Do("menu", "hi-vis vest", "Delete");
            Assert.DoesNotContain("hi-vis vest", aodApp.Read());
            Assert.Empty(aodApp.Server.Data.Announcements);

            aodApp.Do("tap", "[button] Close");
            aodApp.WaitFor("[tap] \U0001F514 0");
        }
    }
}
