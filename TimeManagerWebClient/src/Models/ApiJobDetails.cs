using System;
using TimeManagerWebClient.Enums;

namespace TimeManagerWebClient.Models
{
    /// <summary>
    /// Some of these values may be filled in by barcodes but they will usually be empty and the job will then be resolved using its code.
    /// </summary>
    public class ApiJobDetails
    {
        /// <summary>
        /// Int, so job IDs from ApiJob above int.MaxValue would not fit.
        /// </summary>
        public int JobID { get; set; }

        public Guid? CyrofenCostCodeID { get; set; }

        public int? ExternalCostCodeID { get; set; }

        public int? StrumisWorkOrderID { get; set; }

        public int? StrumisProductionWorkOrderProcessID { get; set; }

        public int? StrumisProductionWorkStationID { get; set; }

        public int? StrumisProductionProcessID { get; set; }

        public string CaldevanContractName { get; set; }

        public string CaldevanPhaseName { get; set; }

        public JobTypeEnum? JobType { get; set; }

        /// <summary>
        /// Parameterless constructor used when every field comes from a barcode or deserialization.
        /// </summary>
        public ApiJobDetails()
        {
        }

        /// <summary>
        /// Builds details from a picked job; the remaining IDs stay null.
        /// </summary>
        public ApiJobDetails(ApiJob ajJob, JobTypeEnum jtJobType)
        {
            // Unchecked cast, so an ID over 2147483647 wraps to a negative value.
            this.JobID = (int)ajJob.ID;
            // The job code is stored as the contract name.
            this.CaldevanContractName = ajJob.Code;
            this.JobType = jtJobType;
        }
    }
}
