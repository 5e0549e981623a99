/*
 * Holds one announcement and the employee viewing it, both taken from the InitData given to Init,
 * for the page to display. Close pops the page with no result. Delete pops it with a
 * DeleteAnnouncementData carrying this announcement, so the page underneath receives it, and a
 * screen timeout returns to the logon view.
 */
using Xamarin.Forms;

using TimeManagerWebClient.Models;

using TimeAndAttendance.Views;

namespace TimeAndAttendance.ViewModels
{
    /// <summary>
    /// Shows one announcement in full; Delete hands it back to the list page to delete.
    /// </summary>
    public class ViewAnnouncementViewModel : BaseViewModel
    {
        public class InitData
        {
            public ApiEmployee Employee { get; }
            public ApiAnnouncement Announcement { get; }

            public InitData(ApiEmployee aeEmployee, ApiAnnouncement aaAnnouncement)
            {
                Employee = aeEmployee;
                Announcement = aaAnnouncement;
            }
        }

        private ApiEmployee m_aeEmployee;
        public ApiEmployee Employee
        {
            get { return m_aeEmployee; }
            private set { SetValue(ref m_aeEmployee, value); }
        }

        private ApiAnnouncement m_aaAnnouncement;
        public ApiAnnouncement Announcement
        {
            get { return m_aaAnnouncement; }
            private set { SetValue(ref m_aaAnnouncement, value); }
        }

        public Command CloseCommand { get; }
        public Command DeleteCommand { get; }

        public ViewAnnouncementViewModel()
        {
            CloseCommand = new Command(DoClose);
            DeleteCommand = new Command(DoDelete);
        }

        protected override void OnScreenTimeout()
        {
            AsRoot<LogonView>(new LogonViewModel.Status("Screen timed out."));
        }

        protected override void Init(object initData)
        {
            // Any other init object leaves both properties null, so the page has nothing to show.
            if (initData is InitData id)
            {
                Employee = id.Employee;
                Announcement = id.Announcement;
            }
        }

        private async void DoClose()
        {
            await PopPageAsync();
        }

        private async void DoDelete()
        {
            // No server call is made here; the deletion happens only if the page receiving this
            // result acts on it.
            await PopPageAsync(new SelectAnnouncementViewModel.DeleteAnnouncementData(Announcement));
        }
    }
}
