using TimeManagerWebClient.Models;

namespace TimeAndAttendance.Server
{
    /// <summary>
    /// A shift end, passed on to the absent type page when the server asks for one.
    /// </summary>
    public class EndShiftRequest
    {
        public ApiEmployee Employee { get; }

        public ApiAbsentType AbsentType { get; set; }

        public EndShiftRequest(ApiEmployee aeEmployee)
        {
            Employee = aeEmployee;
        }
    }
}
