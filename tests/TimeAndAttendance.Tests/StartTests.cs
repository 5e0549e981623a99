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
            aodApp.Screen.Execute("type " + (int.Parse(aodApp.Find("Server Address:")) + 1) + " " + aodApp.Url);
            aodApp.Screen.Execute("type " + (int.Parse(aodApp.Find("Access Key:")) + 1) + " " + aodApp.Server.Data.ApiKey);
            aodApp.Do("tap", "[button] Accept");

            aodApp.WaitFor("== Log On ==");
            Assert.Equal(aodApp.Url, AppSettings.ApiUri);

            // setup is done once: the next start opens Log On
            aodApp.Start();
            Assert.Contains("== Log On ==", aodApp.Read());
        }
    }
}
