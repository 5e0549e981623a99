// Stand-in for the settings plug-in (not served): CrossSettings.Current and the ISettings calls
// that AppSettings makes. Values are kept in a JSON file under the user's local application data
// folder, so they survive a restart; the file is read and written on every call.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new JsonFileSettings();

        private class JsonFileSettings : ISettings
        {
            private readonly object m_objLock = new object();

            private static string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "TimeAndAttendance", "settings.json");

            public string GetValueOrDefault(string strKey, string strDefault) => Get(strKey, strDefault);

            public int GetValueOrDefault(string strKey, int intDefault) => Get(strKey, intDefault);

            public bool GetValueOrDefault(string strKey, bool blnDefault) => Get(strKey, blnDefault);

            public double GetValueOrDefault(string strKey, double dblDefault) => Get(strKey, dblDefault);

            public bool AddOrUpdateValue(string strKey, string strValue) => Set(strKey, strValue);

            public bool AddOrUpdateValue(string strKey, int intValue) => Set(strKey, intValue);

            public bool AddOrUpdateValue(string strKey, bool blnValue) => Set(strKey, blnValue);

            public bool AddOrUpdateValue(string strKey, double dblValue) => Set(strKey, dblValue);

            /// <summary>
            /// The plug-in keeps values in Android's shared preferences, but this reloads the whole
            /// JSON file for every read and write.
            /// </summary>
            private Dictionary<string, object> Load()
            {
                return File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
            }

            private T Get<T>(string strKey, T tDefault)
            {
                lock (m_objLock)
                {
                    return Load().TryGetValue(strKey, out object objValue) && objValue != null ? (T)Convert.ChangeType(objValue, typeof(T)) : tDefault;
                }
            }

            private bool Set(string strKey, object objValue)
            {
                lock (m_objLock)
                {
                    Dictionary<string, object> dctValues = Load();
                    dctValues[strKey] = objValue;
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.WriteAllText(FilePath, JsonConvert.SerializeObject(dctValues, Formatting.Indented));
                    return true;
                }
            }
        }
    }
}
