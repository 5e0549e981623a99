/*
 * Checks that a start with empty settings opens Initial Setup, that accepting the form by hand
 * with the server's URL and key reaches Log On and saves ApiUri, and that a second Start opens Log
 * On directly.
 */
using Xunit;

namespace TimeAndAttendance.Tests
{
    public class StartTests
    {
        [Fact]
        public void EmptySettingsOpenSetupAndAcceptingByHandReachesLogOn()
        {
            using AppOnDevice aodApp = new AppOnDevice().Start();
            Assert.Contains("== Initial Setup ==", aodApp.Read());

            aodApp.Do("type", "John's Phone", "Kiosk1");
            aodApp.Do("type", "[entry \"\"]", "secret");
            aodApp.DoAfter("type", "Server Address:", aodApp.Url);
            aodApp.DoAfter("type", "Access Key:", aodApp.Server.Data.ApiKey);
            aodApp.Do("tap", "[button] Accept");

            aodApp.WaitFor("== Log On ==");
            Assert.Equal(aodApp.Url, AppSettings.ApiUri);

            // setup is done once: the next start opens Log On
            aodApp.Start();
            Assert.Contains("== Log On ==", aodApp.Read());
        }
    }
}
