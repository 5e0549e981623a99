/*
 * Covers Book Leave for employee 1002. OpenForm logs on, opens the form and waits for the balance
 * line. The tests then fill the picker, dates, description and overseas switches, attach documents
 * by typing file paths into a prompt, and submit. After Accept they read the single leave record
 * from Server.Data.Leave to check the fields and the document that were sent.
 */
using System.IO;
using System.Linq;
using TimeManagerWebClient.Enums;
using TimeManagerWebClient.Models;
using Xunit;

namespace TimeAndAttendance.Tests
{
    /// <summary>
    /// Book Leave: the form, its documents, and the request the server stores.
    /// </summary>
    public class LeaveTests
    {
        private static AppOnDevice OpenForm()
        {
            AppOnDevice aodApp = new AppOnDevice().SetUp().Start();
            aodApp.LogOn("1002");
            aodApp.Do("tap", "[button] Book Leave");
            // The balance text also marks that the form's data has loaded.
            aodApp.WaitFor("120.25 hours");
            return aodApp;
        }

        private static void AddDocument(AppOnDevice aodApp, string strButton, string strPath)
        {
            aodApp.Do("tap", "[button] Add Document");
            aodApp.Do("tap", strButton);
            aodApp.WaitFor("type a file path");
            aodApp.Say(strPath);
        }

        [Fact]
        public void ALeaveRequestWithDocumentsIsStoredAsPending()
        {
            using AppOnDevice aodApp = OpenForm();
            string strScreen = aodApp.Read();
            Assert.Contains("options: 0 Sick, 1 Annual Leave, 2 Medical Appointment)", strScreen);

            aodApp.Do("pick", "[picker]", "1");
            aodApp.DoAfter("set", "Start Time *:", "20/12/2026");
            aodApp.DoAfter("set", "End Time *:", "21/12/2026");
            // Accept stays disabled until the description is filled, even with the type and both
            // dates set.
            Assert.Contains("[button] Accept (disabled)", aodApp.Read());
            aodApp.Do("type", "[editor", "Family visit");
            Assert.Contains("[button] Accept\n", aodApp.Read());

            aodApp.DoAfter("toggle", "Are you going overseas?");
            Assert.Contains("Where are you going?", aodApp.Read());
            // The two overseas switches exclude each other: switching on visitors turns off going
            // overseas and hides its follow-up question.
            aodApp.DoAfter("toggle", "Are you having visitors from overseas?");
            strScreen = aodApp.Read();
            Assert.Contains("Are you going overseas?\n18. [switch] off", strScreen);
            Assert.DoesNotContain("Where are you going?", strScreen);
            aodApp.DoAfter("type", "Where are your visitors from?", "Canada");

            string strPhoto = Path.Combine(Path.GetTempPath(), "ticket.jpg");
            // Real temp files are written because the document prompt reads them from the typed
            // path; the .pdf file is removed from the form later.
            File.WriteAllBytes(strPhoto, new byte[] { 1, 2, 3 });
            File.WriteAllBytes(strPhoto + ".pdf", new byte[] { 4 });
            AddDocument(aodApp, "Take Photo", strPhoto);
            aodApp.WaitFor("ticket.jpg | Image");
            // An empty path adds nothing, and back returns to the form.
            AddDocument(aodApp, "Choose Other Document", "");
            aodApp.Say("back");
            aodApp.WaitFor("== Book Leave ==");
            AddDocument(aodApp, "Choose Other Document", strPhoto + ".pdf");
            aodApp.WaitFor("ticket.jpg.pdf | Other");

            aodApp.Do("tap", "ticket.jpg.pdf");
            aodApp.WaitFor("ALERT Remove Document");
            // Tapping a document asks whether to remove it, and yes drops it, so only the photo is
            // submitted.
            aodApp.Say("yes");
            Assert.DoesNotContain("ticket.jpg.pdf", aodApp.Read());

            aodApp.Do("tap", "[button] Accept");

            aodApp.WaitFor("Leave request submitted.");
            ApiLeave alLeave = aodApp.Server.Data.Leave.Single();
            // Picker index 1 becomes absent type ID 2, and GoingOverseas ends false because the
            // visitors switch turned it off.
            Assert.Equal((LeaveStatusEnum.Pending, 2L, "Family visit", false, true, "Canada"), (alLeave.Status, alLeave.AbsentTypeID, alLeave.Description, alLeave.GoingOverseas.Value, alLeave.HaveVisitors.Value, alLeave.WhereVisitors));
            Assert.Equal(("ticket.jpg", DocumentTypeEnum.Image), (alLeave.LeaveDocuments.Single().Name, alLeave.LeaveDocuments[0].Type));
            Assert.Equal(new byte[] { 1, 2, 3 }, alLeave.LeaveDocuments[0].Bytes);
        }

        [Fact]
        public void ARefusedRequestShowsTheServersMessageAndKeepsTheForm()
        {
            using AppOnDevice aodApp = OpenForm();
            aodApp.Do("pick", "[picker]", "0");
            aodApp.Do("type", "[editor", "Flu");
            // Removing the first absent type on the server after it was picked makes the submit
            // fail, and the typed description must stay on screen.
            aodApp.Server.Data.AbsentTypes.RemoveAt(0);

            aodApp.Do("tap", "[button] Accept");

            string strScreen = aodApp.WaitFor("ALERT Error: Unknown absent type.");
            Assert.Contains("[editor \"\"] Flu", strScreen);
            Assert.Empty(aodApp.Server.Data.Leave);
        }

        [Fact]
        public void CancelGoesBack()
        {
            using AppOnDevice aodApp = OpenForm();

            aodApp.Do("tap", "[button] Cancel");

            aodApp.WaitFor("Select the action");
        }
    }
}
