/*
 * Keeps the app's configuration in the cross-platform settings store as static properties, each
 * reading its own fixed key with a default and writing the new value back at once. Enum settings
 * are stored as their int values. Only the employee filter is also cached in a static field after
 * its first read; every other property goes to the store on each access.
 */
using System;
using System.Collections.Generic;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using TimeManagerWebClient.Enums;
using Newtonsoft.Json;

namespace TimeAndAttendance
{
    public static class AppSettings
    {
        /// <summary>
        /// Fetched from CrossSettings.Current on each use, so nothing is held in this class except
        /// the filter cache below.
        /// </summary>
        static ISettings Settings => CrossSettings.Current;

        public static string SettingsPassword
        {
            get { return Settings.GetValueOrDefault("SettingsPassword", string.Empty); }
            set { Settings.AddOrUpdateValue("SettingsPassword", value); }
        }

        public static string DeviceName
        {
            // Until a name is saved, reads fall back to the device's own name from
            // Xamarin.Essentials, so the result can differ from one device to the next.
            get { return Settings.GetValueOrDefault("DeviceName", Xamarin.Essentials.DeviceInfo.Name); }
            set { Settings.AddOrUpdateValue("DeviceName", value); }
        }

        public static string ApiUri
        {
            get { return Settings.GetValueOrDefault("ApiUri", ""); }
            set { Settings.AddOrUpdateValue("ApiUri", value); }
        }

        public static string ApiKey
        {
            get { return Settings.GetValueOrDefault("ApiKey", ""); }
            set { Settings.AddOrUpdateValue("ApiKey", value); }
        }

        public static AppBrandingEnum BrandingMode
        {
            // An unsaved key reads as 0 cast to the enum, whether or not 0 is a named member.
            get { return (AppBrandingEnum)Settings.GetValueOrDefault("BrandingMode", 0); }
            set { Settings.AddOrUpdateValue("BrandingMode", (int)value); }
        }

        public static bool EmployeeCodeIsAlphaNumeric
        {
            get { return Settings.GetValueOrDefault("EmployeeCodeIsAlphaNumeric", false); }
            set { Settings.AddOrUpdateValue("EmployeeCodeIsAlphaNumeric", value); }
        }

        public static EmployeeSelectMethodEnum EmployeeSelectMethod
        {
            // Stored and read as an int, with the same 0 default as BrandingMode.
            get { return (EmployeeSelectMethodEnum)Settings.GetValueOrDefault("EmployeeSelectMethod", 0); }
            set { Settings.AddOrUpdateValue("EmployeeSelectMethod", (int)value); }
        }

        public static double ScreenTimeout
        {
            get { return Settings.GetValueOrDefault("ScreenTimeout", 30d); }
            set { Settings.AddOrUpdateValue("ScreenTimeout", value); }
        }

        /// <summary>
        /// Null means the filter has not been loaded yet. Once loaded, reads return this array
        /// without going back to the store, so only the setter keeps the two in step.
        /// </summary>
        private static string[] ms_astrEmployeeFilter = null;
        public static string[] EmployeeFilter
        {
            get
            {
                if (ms_astrEmployeeFilter == null)
                {
                    string strTmp = Settings.GetValueOrDefault("EmployeeFilter", string.Empty);
                    // An unset key gives an empty string, which takes the split branch and becomes
                    // an empty array, so the getter returns non-null in that case.
                    if (strTmp.StartsWith("["))
                    {
                        // The employee filter is in JSON form:
                        ms_astrEmployeeFilter = JsonConvert.DeserializeObject<string[]>(strTmp);
                    }
                    else
                    {
                        // Otherwise, the employee filter is split on the null character:
                        ms_astrEmployeeFilter = strTmp.Split(new char[1], StringSplitOptions.RemoveEmptyEntries);
                    }
                }
                // The cached array itself is returned, so a caller that changes its elements
                // alters later reads without saving anything.
                return ms_astrEmployeeFilter;
            }
            // Assigning null clears the filter: it is kept as an empty array.
            set
            {
                // Save the employee filter to speed subsequent accesses:
                ms_astrEmployeeFilter = value ?? new string[0];
                // Save the employee filter as a JSON-serialized string:
                Settings.AddOrUpdateValue("EmployeeFilter", JsonConvert.SerializeObject(ms_astrEmployeeFilter));
            }
        }

        // Text to display on the "Go On-Site" button
        public static string GoOnSiteText
        {
            // Reads return this label until another value is saved.
            get { return Settings.GetValueOrDefault("GoOnSiteText", "Go On-Site"); }
            set { Settings.AddOrUpdateValue("GoOnSiteText", value); }
        }

        // Text to display on the "Go Off-Site" button
        public static string GoOffSiteText
        {
            get { return Settings.GetValueOrDefault("GoOffSiteText", "Go Off-Site"); }
            set { Settings.AddOrUpdateValue("GoOffSiteText", value); }
        }
    }
}
