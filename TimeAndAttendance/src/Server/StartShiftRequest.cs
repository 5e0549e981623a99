using TimeManagerWebClient.Models;

namespace TimeAndAttendance.Server
{
    /// <summary>
    /// A shift start, passed on to the department page when the server asks for one.
    /// </summary>
    public class StartShiftRequest
    {
        public ApiEmployee Employee { get; }

        public ApiDepartment Department { get; set; }

        public StartShiftRequest(ApiEmployee aeEmployee)
        {
            Employee = aeEmployee;
        }
    }
}
