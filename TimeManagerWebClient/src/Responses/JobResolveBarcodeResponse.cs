/*
 * Result of resolving a barcode: the job details and the matching cost code.
 */
using TimeManagerWebClient.Models;

namespace TimeManagerWebClient.Responses
{
    public class JobResolveBarcodeResponse
    {
        public ApiJobDetails JobDetails { get; set; }

        public ApiCostCode CostCode { get; set; }
    }
}
