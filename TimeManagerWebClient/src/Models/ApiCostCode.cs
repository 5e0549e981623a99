/*
 * Cost code whose Guid and nullable external ID match ApiJobDetails cost-code fields.
 */
using System;

namespace TimeManagerWebClient.Models
{
    public class ApiCostCode
    {
        public Guid ID { get; set; }

        public int? ExternalID { get; set;  }

        public string Code { get; set; }

        public string Name { get; set; }
    }
}
