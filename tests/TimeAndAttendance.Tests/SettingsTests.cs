/*
 * Drives the settings pages from the Log On menu and checks the values AppSettings holds once a
 * page closes. A password set before Start puts a password prompt in front of the settings page.
 * The employee filter page saves the codes of the employees switched on.
 */
using Xunit;

namespace TimeAndAttendance.Tests
{
    /// <summary>
    /// The settings area, its password and the employee filter.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void AcceptSavesTheEditsAndCancelKeepsTheOldSettings()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            aodApp.Do("tap", "[menu] Settings");
            aodApp.WaitFor("== Settings ==");
            // The device name entry is addressed by the text it shows.
            aodApp.Do("type", "John's Phone", "Changed");
            aodApp.Do("tap", "[button] Cancel");
            aodApp.WaitFor("== Log On ==");
            // Kiosk1 is the device name SetUp leaves, so Cancel must keep it.
            Assert.Equal("Kiosk1", AppSettings.DeviceName);

            aodApp.Do("tap", "[menu] Settings");
            aodApp.WaitFor("== Settings ==");
            aodApp.Do("type", "John's Phone", "Front Desk");
            // DoAfter acts on the field that follows the Settings Password label.
            aodApp.DoAfter("type", "Settings Password:", "1357");
            aodApp.Do("tap", "[button] Accept");
            aodApp.WaitFor("== Log On ==");
            Assert.Equal("Front Desk", AppSettings.DeviceName);
            Assert.Equal("1357", AppSettings.SettingsPassword);
        }

        [Fact]
        public void TheSettingsPasswordGuardsTheSettings()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp();
            AppSettings.SettingsPassword = "1357";
            aodApp.Start();

            aodApp.Do("tap", "[menu] Settings");
            aodApp.WaitFor("Enter the settings password below.");
            aodApp.Do("type", "[entry \"password\"]", "0000");
            // A wrong password is refused, and the settings page opens only for the matching one.
            aodApp.Do("tap", "[button] Enter");
            // the page shakes, then the entry is enabled again and empty
            aodApp.WaitFor("[entry \"password\"] \n");

            aodApp.Do("type", "[entry \"password\"]", "1357");
            aodApp.Do("tap", "[button] Enter");
            aodApp.WaitFor("== Settings ==");
        }

        [Fact]
        public void TheEmployeeFilterSavesTheSwitchedOnEmployees()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            aodApp.Do("tap", "[menu] Settings");
            aodApp.Do("tap", "Configure Employee Filter");
            // Employee 1002 starts switched off and is the only one toggled, so the saved filter
            // holds just its code.
            aodApp.WaitFor("Ben Brown (1002) | [off]");
            aodApp.Do("toggle", "Ben Brown");
            aodApp.Do("tap", "[button] Accept");

            aodApp.WaitFor("== Settings ==");
            Assert.Equal(new[] { "1002" }, AppSettings.EmployeeFilter);
        }
    }
}
