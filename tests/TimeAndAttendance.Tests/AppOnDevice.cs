using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using StandInDevice;
using TimeAndAttendance;
using TimeAndAttendance.Droid;
using TimeManagerServer;
using StandInServer = TimeManagerServer.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TimeAndAttendance.Tests
{
    /// <summary>
    /// The stand-in server on a free loopback port and, once started, the app on the stand-in
    /// device from an empty settings store, driven through the device's screen.
    /// </summary>
    public sealed class AppOnDevice : IDisposable
    {
        public StandInServer Server { get; }
        public string Url { get; }
        public DeviceScreen Screen { get; private set; }

        public AppOnDevice()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("settings").FullName);
            typeof(AppSettings).GetField("ms_astrEmployeeFilter", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            Server = StandInServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
            Server.App.StartAsync().Wait();
            Url = Server.App.Urls.First();
        }

        /// <summary>
        /// Saves the server settings as setup would, so the app opens at Log On.
        /// </summary>
        public AppOnDevice SetUp()
        {
            AppSettings.DeviceName = "Kiosk1";
            AppSettings.ApiUri = Url;
            AppSettings.ApiKey = Server.Data.ApiKey;
            return this;
        }

        public AppOnDevice Start()
        {
            Screen?.Dispose();
            Screen = new DeviceScreen();
            Screen.Launch(typeof(MainActivity));
            return this;
        }

        public string Read() => Screen.Render();

        /// <summary>
        /// Runs a command on the first element whose line holds strText (a row: "N.R").
        /// </summary>
        public void Do(string strCommand, string strText, string strValue = null)
        {
            string strTarget = Find(strText);
            string strError = Screen.Execute($"{strCommand} {strTarget} {strValue}".Trim());
            Assert.True(strError == null, strError);
        }

        /// <summary>
        /// Runs a command on the element after the one whose line holds strLabel.
        /// </summary>
        public void DoAfter(string strCommand, string strLabel, string strValue = null)
        {
            Say($"{strCommand} {int.Parse(Find(strLabel)) + 1} {strValue}".Trim());
        }

        public void Say(string strLine)
        {
            string strError = Screen.Execute(strLine);
            Assert.True(strError == null, strError);
        }

        public string Find(string strText)
        {
            string strScreen = Read();
            Match mLine = Regex.Matches(strScreen, @"^\s*(\d+(\.\d+)?)[. ] ?(.*)$", RegexOptions.Multiline).FirstOrDefault(m => m.Groups[3].Value.Contains(strText));
            Assert.True(mLine != null, $"'{strText}' is not on the screen:\n{strScreen}");
            return mLine.Groups[1].Value;
        }

        public string WaitFor(string strText, int intSeconds = 10)
        {
            string strScreen = Read();
            for (int i = 0; i < intSeconds * 10 && !strScreen.Contains(strText); i++)
            {
                Thread.Sleep(100);
                strScreen = Read();
            }
            Assert.True(strScreen.Contains(strText), $"'{strText}' did not show:\n{strScreen}");
            return strScreen;
        }

        /// <summary>
        /// Logs an employee on by typed code and waits for Select Action.
        /// </summary>
        public string LogOn(string strCode)
        {
            Do("type", "Enter user code", strCode);
            Do("tap", "[button] Log In");
            return WaitFor("Select the action");
        }

        public EmployeeRecord Employee(string strCode) => Server.Data.Employees.First(e => e.Code == strCode);

        public void Dispose()
        {
            Screen?.Dispose();
            Server.App.StopAsync().Wait();
        }
    }
}
