/*
 * Covers the Log On page: typed codes, the staff list filtered by AppSettings, tag scans, the
 * inactivity timeout, and the logo and keyboard taken from the server config. Settings that the
 * page reads are changed after SetUp and before Start, and calling Start again picks up a changed
 * filter.
 */
using System.IO;
using System.Linq;
using TimeAndAttendance.Helpers;
using TimeAndAttendance.ViewModels;
using TimeManagerWebClient.Enums;
using Xamarin.Forms;
using Xunit;

namespace TimeAndAttendance.Tests
{
    /// <summary>
    /// Log on by typed code, staff list and tag; the screen timeout; the logo and keyboard that the
    /// server's config selects.
    /// </summary>
    public class LogonTests
    {
        [Fact]
        public void AKnownCodeOpensSelectActionForThatEmployee()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();
            // Log In is disabled while the code entry is empty.
            Assert.Contains("[button] Log In (disabled)", aodApp.Read());

            string strScreen = aodApp.LogOn("1001");

            Assert.Contains("Alice Adams", strScreen);
        }

        [Fact]
        public void AnUnknownCodeShowsTheServersMessageAndClearsTheCode()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            aodApp.Do("type", "Enter user code", "9999");
            aodApp.Do("tap", "[button] Log In");

            aodApp.WaitFor("ALERT Error: Employee not found.");
            aodApp.Say("ok");
            Assert.Contains("[entry \"Enter user code\"] \n", aodApp.Read());
        }

        [Fact]
        public void TheStaffListShowsTheFilteredEmployeesByNameAndATapLogsOn()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp();
            AppSettings.EmployeeSelectMethod = EmployeeSelectMethodEnum.EmployeeList;
            // a cleared filter shows everyone
            AppSettings.EmployeeFilter = null;
            aodApp.Start().WaitFor("Ben Brown");
            AppSettings.EmployeeFilter = new[] { "1003", "1001" };
            // After the second Start only 1001 and 1003 are listed, ordered by name rather than by
            // filter order.
            aodApp.Start();

            string strScreen = aodApp.WaitFor("Carol Clark");
            Assert.True(strScreen.IndexOf("Alice Adams") < strScreen.IndexOf("Carol Clark"));
            Assert.DoesNotContain("Ben Brown", strScreen);

            aodApp.Do("tap", "Carol Clark");
            Assert.Contains("Carol Clark", aodApp.WaitFor("Select the action"));
        }

        [Fact]
        public void ATagLogsOnItsEmployeeAndCancelGoesBack()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();

            aodApp.Do("tap", "[button] Scan Tag");
            aodApp.WaitFor("Scan your tag now");
            aodApp.Do("tap", "[button] Cancel");
            aodApp.WaitFor("== Log On ==");

            aodApp.Do("tap", "[button] Scan Tag");
            aodApp.WaitFor("Scan your tag now");
            // This tag resolves to employee 1001.
            aodApp.Say("nfc 04a1b2c3");

            Assert.Contains("Alice Adams", aodApp.WaitFor("Select the action"));
        }

        [Fact]
        public void LeavingTheDeviceAloneReturnsToLogOn()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();
            // A 2.5-second timeout is set on the employee before logon so that the page picks it
            // up.
            aodApp.Employee("1002").ScreenTimeoutMs = 2500;

            aodApp.LogOn("1002");
            aodApp.Do("tap", "[button] Book Leave");
            // typing on one page counts as use, for longer than the timeout
            for (int i = 0; i < 4; i++)
            {
                // Four one-second waits add up to four seconds, past the 2.5-second timeout, yet
                // each bout of typing restarts the count, so the form stays up.
                aodApp.Say("wait 1");
                aodApp.Do("type", "[editor", "Family visit");
            }
            Assert.Contains("== Book Leave ==", aodApp.Read());

            // Once typing stops, the timeout runs out and the app returns to Log On with this
            // message.
            aodApp.WaitFor("Screen timed out.");
            Assert.Contains("== Log On ==", aodApp.Read());
        }

        [Fact]
        public async System.Threading.Tasks.Task TheConfigSelectsTheLogoAndTheKeyboard()
        {
            using AppOnDevice aodApp = new AppOnDevice().SetUp().Start();
            // The config changes after Start, so the test logs on and cancels back to Log On
            // before checking, giving the page a chance to load the new values.
            aodApp.Server.Data.Config.Branding = AppBrandingEnum.NorriVel;
            aodApp.Server.Data.Config.EmployeeCodeIsAlphaNumeric = true;

            aodApp.LogOn("1001");
            aodApp.Do("tap", "[button] Cancel");
            aodApp.WaitFor("== Log On ==");

            // The view model is read on the UI loop because it belongs to the current page.
            LogonViewModel lvmLogon = aodApp.Screen.Loop.Invoke(() => (LogonViewModel)NavService.GetCurrentPage().BindingContext);
            Assert.Equal(Keyboard.Text, lvmLogon.KeyboardMode);
            using Stream sLogo = await ((StreamImageSource)lvmLogon.CompanyLogo).Stream(default);
            using Stream sArt = typeof(App).Assembly.GetManifestResourceStream("TimeAndAttendance.CompanyLogos.GartatiaWindowsMobile.png");
            // Only the first 1000 bytes are compared, enough to tell the selected embedded logo
            // from another image.
            Assert.Equal(new BinaryReader(sArt).ReadBytes(1000), new BinaryReader(sLogo).ReadBytes(1000));
        }
    }
}
