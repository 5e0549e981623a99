/*
 * Evacuation status: who started it, when in UTC, and each contact's progress.
 */
using System;
using System.Collections.Generic;

namespace TimeManagerWebClient.Models
{
    public class ApiEvacState
    {
        public bool Active { get; set; }

        public long? StartedByID { get; set; }

        public string StartedByFullName { get; set; }

        public DateTime? StartedDateUtc { get; set; }

        /// <summary>
        /// Get-only and created empty, so never null; add items instead of assigning a list.
        /// </summary>
        public List<ApiEvacStateContact> Contacts { get; } = new List<ApiEvacStateContact>();
    }
}
