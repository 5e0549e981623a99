/*
 * One contact's entry in ApiEvacState; the evacuated time in UTC and the marker's ID are nullable.
 */
using System;

namespace TimeManagerWebClient.Models
{
    public class ApiEvacStateContact
    {
        public long ContactID { get; set; }

        public string Code { get; set; }

        public string FullName { get; set; }

        public bool Evacuated { get; set; }

        public DateTime? EvacuatedDateUtc { get; set; }

        public long? EvacuatedMarkedByID { get; set; }

        public string EvacuatedMarkedByFullName { get; set; }
    }
}
