// Stand-in for the Android OS members that the Android head calls (the activity and its intents,
// pending intents, permissions, the NFC adapter and tags, the build version, bundles). The stand-in
// device plays the part of Android's activity manager through the Perform* methods.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Content
{
    public class Context
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000
    }

    public class Intent
    {
        private readonly Dictionary<string, object> m_dctExtras = new Dictionary<string, object>();

        public string Action { get; set; }

        public ActivityFlags Flags { get; private set; }

        public Intent(string strAction)
        {
            Action = strAction;
        }

        public Intent AddFlags(ActivityFlags afFlags)
        {
            Flags |= afFlags;
            return this;
        }

        public Intent PutExtra(string strName, object objValue)
        {
            m_dctExtras[strName] = objValue;
            return this;
        }

        public object GetParcelableExtra(string strName)
        {
            return m_dctExtras.TryGetValue(strName, out object objValue) ? objValue : null;
        }
    }

    public class IntentFilter
    {
        public string Action { get; }

        public IntentFilter(string strAction)
        {
            Action = strAction;
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        public Intent Intent { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        /// <summary>
        /// The device grants every permission without asking, so it never calls this.
        /// </summary>
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }

        /// <summary>
        /// The device calls this before each touch or key press it hands to the app.
        /// </summary>
        public virtual void OnUserInteraction()
        {
        }

        // The lifecycle calls the stand-in device makes, as Android's activity manager would.
        public void PerformCreate(Intent iIntent, Bundle bState)
        {
            Intent = iIntent;
            OnCreate(bState);
        }

        public void PerformResume()
        {
            OnResume();
        }

        public void PerformNewIntent(Intent iIntent)
        {
            OnNewIntent(iIntent);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        Mutable = 0x02000000
    }

    public class PendingIntent
    {
        public Context Context { get; private set; }

        public Intent Intent { get; private set; }

        public static PendingIntent GetActivity(Context cContext, int intRequestCode, Intent iIntent, PendingIntentFlags pifFlags)
        {
            return new PendingIntent { Context = cContext, Intent = iIntent };
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        S = 31
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.S;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>
        /// Android renumbers library resources here; the stand-in has no libraries' resources.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Nfc
{
    public class Tag
    {
        private readonly byte[] m_abytID;

        public Tag(byte[] abytID)
        {
            m_abytID = abytID;
        }

        public byte[] GetId()
        {
            return m_abytID;
        }
    }

    /// <summary>
    /// The device's NFC reader: a tag held to it goes, as a new intent, to the activity that
    /// enabled foreground dispatch for tags.
    /// </summary>
    public class NfcAdapter
    {
        public const string ActionTagDiscovered = "android.nfc.action.TAG_DISCOVERED";
        public const string ExtraTag = "android.nfc.extra.TAG";

        private static readonly NfcAdapter ms_naDefault = new NfcAdapter();

        private PendingIntent m_piDispatch;
        private IntentFilter[] m_aifFilters;

        public bool IsEnabled => true;

        public static NfcAdapter GetDefaultAdapter(Context cContext)
        {
            return ms_naDefault;
        }

        public void EnableForegroundDispatch(Activity aActivity, PendingIntent piIntent, IntentFilter[] aifFilters, string[][] aastrTechLists)
        {
            m_piDispatch = piIntent;
            m_aifFilters = aifFilters;
        }

        /// <summary>
        /// Holds a tag with this ID to the reader; false when no activity is reading tags.
        /// </summary>
        public static bool HoldTag(byte[] abytID)
        {
            PendingIntent piDispatch = ms_naDefault.m_piDispatch;
            if (piDispatch == null || !ms_naDefault.m_aifFilters.Any(f => f.Action == ActionTagDiscovered))
            {
                return false;
            }

            Intent iIntent = new Intent(ActionTagDiscovered).AddFlags(piDispatch.Intent.Flags).PutExtra(ExtraTag, new Tag(abytID));
            ((Activity)piDispatch.Context).PerformNewIntent(iIntent);
            return true;
        }
    }
}
