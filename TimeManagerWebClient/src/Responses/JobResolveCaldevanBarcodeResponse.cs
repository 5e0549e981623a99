/*
 * Result of a Caldevan barcode lookup, with job details and a flag asking for a phase scan.
 */
using TimeManagerWebClient.Models;

namespace TimeManagerWebClient.Responses
{
    public class JobResolveCaldevanBarcodeResponse
    {
        public bool NeedPhaseScan { get; set; }

        public ApiJobDetails JobDetails { get; set; }
    }
}
