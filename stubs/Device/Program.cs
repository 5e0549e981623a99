// The stand-in phone: launches the app's main activity as Android would, then runs the device's
// text screen on the console, one command a line from standard input (see README). The screen is
// printed again whenever it changes.
using System;
using System.Linq;
using System.Threading;
using Android.App;
using StandInDevice;

namespace Device
{
    public static class Program
    {
        private static readonly object ms_objConsole = new object();
        private static string ms_strLastScreen;

        public static void Main(string[] args)
        {
            Type tLauncher = typeof(TimeAndAttendance.Droid.MainActivity).Assembly.GetTypes()
                .First(t => t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));

            DeviceScreen dsScreen = new DeviceScreen();
            dsScreen.Launch(tLauncher);
            Show(dsScreen);

            // what changes without input, such as an alert after a delay or a timeout, shows too
            new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(500);
                    if (dsScreen.Loop.IsIdle(TimeSpan.FromMilliseconds(150)))
                    {
                        Show(dsScreen);
                    }
                }
            }) { IsBackground = true }.Start();

            string strLine;
            while ((strLine = Console.ReadLine()) != null && strLine.Trim() != "quit")
            {
                string strError = dsScreen.Execute(strLine);
                lock (ms_objConsole)
                {
                    if (strError != null)
                    {
                        Console.WriteLine("! " + strError);
                    }
                }
                Show(dsScreen);
            }

            dsScreen.Dispose();
        }

        private static void Show(DeviceScreen dsScreen)
        {
            string strScreen = dsScreen.Render();
            lock (ms_objConsole)
            {
                if (strScreen != ms_strLastScreen)
                {
                    ms_strLastScreen = strScreen;
                    Console.WriteLine();
                    Console.Write(strScreen);
                }
            }
        }
    }
}
