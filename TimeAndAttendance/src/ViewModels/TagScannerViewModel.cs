using Xamarin.Forms;

using TimeAndAttendance.Helpers;
using TimeAndAttendance.Interfaces;
using TimeAndAttendance.Views;

namespace TimeAndAttendance.ViewModels
{
    /// <summary>
    /// Waits for a tag while the page shows, then returns its ID to the logon page.
    /// </summary>
    public class TagScannerViewModel : BaseViewModel
    {
        /// <summary>
        /// Returned to the logon page, which logs on with the tag's ID.
        /// </summary>
        public class TagScanData
        {
            public string TagID { get; }

            public TagScanData(string strTagID)
            {
                TagID = strTagID;
            }
        }

        private INfcScanner m_nsScanner;

        public Command CancelCommand { get; }

        public TagScannerViewModel()
        {
            CancelCommand = new Command(DoCancel);
        }

        protected override void OnScreenTimeout()
        {
            AsRoot<LogonView>(new LogonViewModel.Status("Screen timed out."));
        }

        public override void OnAppearing()
        {
            m_nsScanner = NfcScanner.Current;
            if (m_nsScanner != null && m_nsScanner.Available)
            {
                m_nsScanner.OnTagRead += Scanner_OnTagRead;
                m_nsScanner.OnReadAborted += Scanner_OnReadAborted;
                m_nsScanner.StartRead();
            }
        }

        public override void OnDisappearing()
        {
            if (m_nsScanner != null)
            {
                m_nsScanner.OnTagRead -= Scanner_OnTagRead;
                m_nsScanner.OnReadAborted -= Scanner_OnReadAborted;

                // a reader of its own for this page is finished with; a shared one stays
                if (m_nsScanner.InstanceBased)
                {
                    (m_nsScanner as System.IDisposable)?.Dispose();
                }

                m_nsScanner = null;
            }
        }

        private void Scanner_OnTagRead(string strTagID)
        {
            Device.BeginInvokeOnMainThread(async () => await PopPageAsync(new TagScanData(strTagID)));
        }

        private void Scanner_OnReadAborted()
        {
            Device.BeginInvokeOnMainThread(async () => await PopPageAsync());
        }

        private async void DoCancel()
        {
            await PopPageAsync();
        }
    }
}
