/*
 * Announcement message; ActionLogOnResponse returns a list of these on log-on.
 */
namespace TimeManagerWebClient.Models
{
    public class ApiAnnouncement
    {
        public long ID { get; set; }

        public string Message { get; set; }
    }
}
