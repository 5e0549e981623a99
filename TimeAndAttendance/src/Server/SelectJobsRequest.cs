using System.Collections.Generic;
using TimeManagerWebClient.Models;

namespace TimeAndAttendance.Server
{
    /// <summary>
    /// A job selection, filled in by the department, cost code and add-or-replace pages as the
    /// server asks for more.
    /// </summary>
    public class SelectJobsRequest
    {
        public ApiEmployee Employee { get; }

        public List<ApiJobDetails> Jobs { get; }

        public ApiDepartment Department { get; set; }

        /// <summary>
        /// Null until the add-or-replace page answers.
        /// </summary>
        public bool? AddToExisting { get; set; }

        public SelectJobsRequest(ApiEmployee aeEmployee, List<ApiJobDetails> lstJobs)
        {
            Employee = aeEmployee;
            Jobs = lstJobs;
        }
    }
}
