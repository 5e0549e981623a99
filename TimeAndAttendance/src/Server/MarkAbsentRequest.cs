using TimeManagerWebClient.Models;

namespace TimeAndAttendance.Server
{
    /// <summary>
    /// An absence; it is sent once the absent type is chosen.
    /// </summary>
    public class MarkAbsentRequest
    {
        public ApiEmployee Employee { get; }

        public ApiAbsentType AbsentType { get; set; }

        public MarkAbsentRequest(ApiEmployee aeEmployee)
        {
            Employee = aeEmployee;
        }
    }
}
