/*
 * Reads NFC tag identifiers on Android and hands each one, as an uppercase hex string, to the
 * scanner instance that most recently called StartRead. The hosting activity calls Init first,
 * then OnResume to turn on foreground dispatch, and passes its new intents to OnNewIntent. The
 * activity, adapter and listener are static fields shared by all instances. Disposing an instance
 * raises OnReadAborted and clears the listener.
 */
using Android.App;
using Android.Content;
using Android.Nfc;
using Android.OS;
using System;
using System.Text;
using Xamarin.Essentials;

using TimeAndAttendance.Interfaces;

namespace TimeAndAttendance.Droid.PlatformDependencies
{
    public class NfcScanner : INfcScanner, IDisposable
    {
        private static Activity ms_aActivity;
        private static NfcAdapter ms_naAdapter;
        private static NfcScanner ms_nsListener;

        private object m_objSyncRoot = new object();
        private bool m_blnDisposed;

        public static void Init ( Activity aActivity )
        {
            ms_aActivity = aActivity;
            // The adapter is null on devices without NFC; OnResume and Available check for that.
            ms_naAdapter = NfcAdapter.GetDefaultAdapter ( ms_aActivity );
        }

        public static void OnResume ()
        {
            if ( ms_naAdapter != null && ms_naAdapter.IsEnabled )
            {
                IntentFilter ifFilter = new IntentFilter ( NfcAdapter.ActionTagDiscovered );
                // SingleTop makes a tag intent reach the running activity through OnNewIntent
                // instead of starting a new copy of it.
                Intent iIntent = ms_aActivity.Intent.AddFlags ( ActivityFlags.SingleTop );

                // From Android 12 a PendingIntent must state its mutability; Mutable lets the
                // system add the tag extras to the intent.
                PendingIntentFlags pifFlags = Build.VERSION.SdkInt >= BuildVersionCodes.S ?
                    PendingIntentFlags.Mutable : 0;

                PendingIntent piIntent = PendingIntent.GetActivity (
                    ms_aActivity,
                    0,
                    iIntent,
                    pifFlags
                );

                ms_naAdapter.EnableForegroundDispatch ( ms_aActivity, piIntent,
                    new IntentFilter [] { ifFilter }, null );
            }
        }

        public static void OnNewIntent ( Intent iIntent )
        {
            if ( iIntent.Action == NfcAdapter.ActionTagDiscovered )
            {
                Tag t = iIntent.GetParcelableExtra ( NfcAdapter.ExtraTag ) as Tag;

                if ( t != null )
                {
                    byte [] bytId = t.GetId ();

                    if ( bytId != null )
                    {
                        StringBuilder s = new StringBuilder ();

                        // X2 pads each byte to two hex digits, so ID bytes 0x04, 0xA1 give "04A1".
                        for ( int intIndex = 0; intIndex < bytId.Length; intIndex++ )
                        {
                            s.Append ( bytId [ intIndex ].ToString ( "X2" ) );
                        }

                        // If no scanner is listening, the tag is dropped.
                        ms_nsListener?.OnTagDiscovered ( s.ToString () );
                    }
                }
            }
        }

        #region INfcScanner

        public event OnTagReadEventHandler OnTagRead;
        public event OnReadAbortedEventHandler OnReadAborted;

        public bool Available => ms_naAdapter != null && ms_naAdapter.IsEnabled;
        public bool InstanceBased => false;

        public void StartRead ()
        {
            lock ( m_objSyncRoot )
            {
                // Replaces any earlier listener, so only the latest caller gets tags.
                ms_nsListener = this;
            }
        }

        private void OnTagDiscovered ( string strTagID )
        {
            OnTagRead?.Invoke ( strTagID );
        }

        #endregion

        #region IDisposable

        protected virtual void Dispose ( bool disposing )
        {
            if ( !m_blnDisposed )
            {
                if ( disposing )
                {
                    // Subscribers hear that reading stopped before the listener is cleared.
                    OnReadAborted?.Invoke ();

                    lock ( m_objSyncRoot )
                    {
                        ms_nsListener = null;
                    }
                }

                m_blnDisposed = true;
            }
        }

        public void Dispose ()
        {
            Dispose ( true );
            GC.SuppressFinalize ( this );
        }

        #endregion
    }
}
