/*
 * Result of an employee logging on: the employee, announcements, which actions they may take, how
 * jobs are selected, and the screen timeout.
 */
using System.Collections.Generic;
using TimeManagerWebClient.Models;

namespace TimeManagerWebClient.Responses
{
    public class ActionLogOnResponse
    {
        public ApiEmployee Employee { get; set; }

        public List<ApiAnnouncement> Announcements { get; } = new List<ApiAnnouncement>();

        /// <summary>
        /// These eight shift, break, job, absence and site flags start as true when an instance is
        /// made, so they stay allowed unless set to false.
        /// </summary>
        public bool CanStartShift { get; set; } = true;

        public bool CanEndShift { get; set; } = true;

        public bool CanStartBreak { get; set; } = true;

        public bool CanEndBreak { get; set; } = true;

        public bool CanSelectJob { get; set; } = true;

        public bool CanMarkAbsent { get; set; } = true;

        public bool CanGoOnSite { get; set; } = true;

        public bool CanGoOffSite { get; set; } = true;

        /// <summary>
        /// From here on, flags start as false, so these permissions must be turned on explicitly.
        /// </summary>
        public bool CanViewAllOnSite { get; set; }

        public bool CanOnSiteLogOff { get; set; }

        public bool CanEvacuate { get; set; }

        public bool CanJobTypeWorkshop { get; set; }

        public bool CanJobTypeTravel { get; set; }

        public bool CanJobTypeSite { get; set; }

        public bool CanStopAllJobs { get; set; }

        /// <summary>
        /// When it is not set, this is SelectJobOnly, the zero member.
        /// </summary>
        public Enums.JobSelectMethodEnum JobSelectMethod { get; set; }

        public bool CanRequestLeave { get; set; }

        public bool RequireOverseasForm { get; set; }

        public bool StartShiftRequiresDepartmentID { get; set; }

        public bool EnableMultiJob { get; set; }

        /// <summary>
        /// Value in milliseconds; zero when it is not set.
        /// </summary>
        public int ScreenTimeoutMs { get; set; }
    }
}
