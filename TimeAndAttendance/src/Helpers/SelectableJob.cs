/*
 * Wraps a job so a list can mark it selected; it adds nothing of its own.
 */
using TimeManagerWebClient.Models;

namespace TimeAndAttendance.Helpers
{
    public class SelectableJob : SelectableItem<ApiJob>
    {
        public SelectableJob(ApiJob ajJob) : base(ajJob)
        {
        }
    }
}
