// Stand-in for the device's side of Xamarin.Essentials (the served package is only a reference
// assembly off-device, where every call throws): only the members the app calls. The stand-in
// device's location is the one its screen sets (Geolocation.LastKnownLocation), and it has no
// camera: the pickers ask the device's screen for a file instead, through
// DevicePicker.AskForFile, which the device sets.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static string Name => Environment.MachineName;
    }

    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }

    public class Location
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        /// <summary>
        /// The device's last location fix, which the device sets; null until it has one.
        /// </summary>
        public static Location LastKnownLocation { get; set; }

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(LastKnownLocation);
    }

    public class FileResult
    {
        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);

        public FileResult(string strFullPath)
        {
            FullPath = strFullPath;
        }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    /// <summary>
    /// The device's side of the pickers: AskForFile gets the picker's title and answers a path,
    /// or null or an empty string when the user cancels.
    /// </summary>
    public static class DevicePicker
    {
        public static Func<string, Task<string>> AskForFile { get; set; }

        internal static async Task<FileResult> PickAsync(string strTitle)
        {
            if (AskForFile == null)
            {
                throw new FeatureNotSupportedException(strTitle + " is not supported on this device.");
            }

            string strPath = await AskForFile(strTitle);
            return string.IsNullOrEmpty(strPath) ? null : new FileResult(strPath);
        }
    }

    public static class MediaPicker
    {
        public static Task<FileResult> CapturePhotoAsync() => DevicePicker.PickAsync("Take Photo");

        public static Task<FileResult> PickPhotoAsync() => DevicePicker.PickAsync("Pick Photo");
    }

    public static class FilePicker
    {
        public static Task<FileResult> PickAsync() => DevicePicker.PickAsync("Pick Document");
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string strMessage) : base(strMessage)
        {
        }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string strMessage) : base(strMessage)
        {
        }
    }
}
