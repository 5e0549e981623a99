/*
 * Leave request for an employee and absent type over a date range, with review status and
 * attachments.
 */
using System;
using System.Collections.Generic;
using TimeManagerWebClient.Enums;

namespace TimeManagerWebClient.Models
{
    public class ApiLeave
    {
        public long? LeaveID { get; set; }

        public long EmployeeID { get; set; }

        public long AbsentTypeID { get; set; }

        public string Description { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// Nullable, so an unanswered question stays distinct from false.
        /// </summary>
        public bool? GoingOverseas { get; set; }

        public bool? HaveVisitors { get; set; }

        public string OverseasLocation { get; set; }

        public string WhereVisitors { get; set; }

        public LeaveStatusEnum Status { get; set; }

        public string ResponseNote { get; set; }

        /// <summary>
        /// Get-only and starts empty; add documents instead of assigning a list.
        /// </summary>
        public List<ApiLeaveDocument> LeaveDocuments { get; } = new List<ApiLeaveDocument>();
    }
}
