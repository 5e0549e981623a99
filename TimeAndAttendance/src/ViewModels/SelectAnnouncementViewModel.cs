/*
 * Lists an employee's announcements and lets the user open or delete them. Init receives the
 * employee and a list of announcements, keeps that list, and binds an observable copy to the view.
 * Tapping an item opens it on a separate page. That page can send back DeleteAnnouncementData,
 * which removes the item here. A delete removes the announcement from both lists only after the
 * server call succeeds.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Xamarin.Forms;

using TimeAndAttendance.Views;

using TimeManagerWebClient.Models;

namespace TimeAndAttendance.ViewModels
{
    public class SelectAnnouncementViewModel : BaseViewModel
    {
        public class InitData
        {
            public ApiEmployee Employee { get; }
            public List<ApiAnnouncement> Announcements { get; }

            public InitData(ApiEmployee aeEmployee, List<ApiAnnouncement> lstAnnouncements)
            {
                Employee = aeEmployee;
                Announcements = lstAnnouncements;
            }
        }

        /// <summary>
        /// Returned by the announcement page so that ReverseInit here deletes the announcement the
        /// user was viewing.
        /// </summary>
        public class DeleteAnnouncementData
        {
            public ApiAnnouncement Announcement { get; }

            public DeleteAnnouncementData(ApiAnnouncement aaAnnouncement)
            {
                Announcement = aaAnnouncement;
            }
        }

        /// <summary>
        /// This is the same List instance that was passed in InitData, so removals here also show
        /// up in the caller's list.
        /// </summary>
        private List<ApiAnnouncement> m_lstOrigAnnouncementsList;

        private ApiEmployee m_aeEmployee;
        public ApiEmployee Employee
        {
            get { return m_aeEmployee; }
            private set { m_aeEmployee = value; NotifyPropertyChanged(nameof(Employee)); }
        }
        
        private ObservableCollection<ApiAnnouncement> m_ocAnnouncements;
        public ObservableCollection<ApiAnnouncement> Announcements
        {
            get { return m_ocAnnouncements; }
            private set { m_ocAnnouncements = value; NotifyPropertyChanged(nameof(Announcements)); }
        }
        
        public ApiAnnouncement SelectedAnnouncement
        {
            // Always returns null, so no row stays selected and tapping the same announcement
            // again opens it again.
            get { return null; }
            set
            {
                NotifyPropertyChanged(nameof(SelectedAnnouncement));
                // A null value, as sent when the view clears its selection, opens nothing.
                if (value != null && OpenAnnouncementCommand.CanExecute(value))
                {
                    OpenAnnouncementCommand.Execute(value);
                }
            }
        }

        public Command<ApiAnnouncement> OpenAnnouncementCommand { get; }
        public Command<ApiAnnouncement> DeleteAnnouncementCommand { get; }
        public Command CloseCommand { get; }

        public SelectAnnouncementViewModel()
        {
            OpenAnnouncementCommand = new Command<ApiAnnouncement>(DoOpenAnnouncement);
            DeleteAnnouncementCommand = new Command<ApiAnnouncement>(DoDeleteAnnouncement);
            CloseCommand = new Command(DoClose);
        }

        protected override void OnScreenTimeout()
        {
            AsRoot<LogonView>(new LogonViewModel.Status("Screen timed out."));
        }

        protected override void Init(object initData)
        {
            if (initData is InitData id)
            {
                Employee = id.Employee;

                m_lstOrigAnnouncementsList = id.Announcements;
                // A separate collection is made for binding, so removing an item touches both this
                // collection and the stored list.
                Announcements = new ObservableCollection<ApiAnnouncement>(m_lstOrigAnnouncementsList);
            }
        }

        // the message page asks for its announcement to be deleted as it pops back here
        protected override void ReverseInit(object returnedData)
        {
            if (returnedData is DeleteAnnouncementData da)
            {
                DoDeleteAnnouncement(da.Announcement);
            }
        }

        private async void DoOpenAnnouncement(ApiAnnouncement aaAnnouncement)
        {
            // The employee is passed along with the announcement so the next page shows the same
            // person.
            await PushPageAsync<ViewAnnouncementView>(new ViewAnnouncementViewModel.InitData(Employee, aaAnnouncement));
        }

        private async void DoDeleteAnnouncement(ApiAnnouncement aaAnnouncement)
        {
            try
            {
                SetLoadingRunning("Deleting message...");

                // The local lists are changed only after the server delete returns. If the delete
                // throws, both keep the item and an alert is shown.
                await Server.ServerInterface.Api.AnnouncementsDeleteByIDAsync(aaAnnouncement.ID);

                m_lstOrigAnnouncementsList.Remove(aaAnnouncement);
                Announcements.Remove(aaAnnouncement);
            }
            catch (System.Exception ex)
            {
                await DisplayAlertAsync("Error", ex.Message, "OK");
            }
            finally
            {
                SetLoadingComplete();
            }
        }

        private async void DoClose()
        {
            await PopPageAsync();
        }
    }
}
