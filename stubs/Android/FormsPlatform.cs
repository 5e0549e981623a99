// Stand-in for the Xamarin.Forms Android platform members that the Android head calls: Forms.Init,
// which puts the device's platform services in place as a platform does, and
// FormsAppCompatActivity.LoadApplication, which hands the app to the device's screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using StandInDevice;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context cActivity, Bundle bBundle)
        {
            Device.PlatformServices = new DevicePlatformServices(DeviceScreen.Current.Loop);
            DependencyService.Register<ISystemResourcesProvider, DeviceSystemResources>();
        }

        private class DeviceSystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// Gives an empty dictionary, where the Android platform supplies the system text
            /// styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// Runs the app's work on the device's UI loop; sizes are a phone's usual text sizes.
        /// </summary>
        private class DevicePlatformServices : IPlatformServices
        {
            private static readonly HttpClient ms_hcClient = new HttpClient();
            private readonly UiLoop m_ulLoop;

            public DevicePlatformServices(UiLoop ulLoop)
            {
                m_ulLoop = ulLoop;
            }

            public bool IsInvokeRequired => !m_ulLoop.IsLoopThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light, where the Android platform follows the device's night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => m_ulLoop.Enqueue(action);

            public void StartTimer(TimeSpan interval, Func<bool> callback) => m_ulLoop.StartTimer(interval, callback);

            public Ticker CreateTicker() => new LoopTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: case NamedSize.Caption: return 12;
                    case NamedSize.Medium: case NamedSize.Body: return 16;
                    case NamedSize.Large: case NamedSize.Subtitle: return 20;
                    case NamedSize.Header: case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => ms_hcClient.GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// Throws, where the Android platform returns the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("The device has no isolated storage.");

            /// <summary>
            /// Throws, where the Android platform opens the URI through a view intent.
            /// </summary>
            public void OpenUriAction(Uri uri) => throw new NotSupportedException("The device has no browser.");

            public void QuitApplication() => Environment.Exit(0);

            /// <summary>
            /// Every view measures zero by zero, where the Android platform measures the view's
            /// native control.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        }

        /// <summary>
        /// Animation frames, sixty a second on the UI loop while anything animates.
        /// </summary>
        private class LoopTicker : Ticker
        {
            private bool m_blnRunning;

            protected override void EnableTimer()
            {
                m_blnRunning = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(16), () => { if (m_blnRunning) SendSignals(); return m_blnRunning; });
            }

            protected override void DisableTimer()
            {
                m_blnRunning = false;
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application aApplication)
        {
            DeviceScreen.Current.LoadApplication(aApplication);
        }
    }
}
