using System.Collections.Generic;
using System.Linq;

using TimeManagerWebClient.Models;

namespace TimeAndAttendance.Helpers
{
    public static class Filters
    {
        /// <summary>
        /// Keeps the employees whose codes are in the employee filter; an empty filter keeps all.
        /// </summary>
        public static List<ApiEmployee> FilterEmployees(List<ApiEmployee> lstEmployees)
        {
            string[] astrFilter = AppSettings.EmployeeFilter;

            if (astrFilter == null || astrFilter.Length == 0)
            {
                return lstEmployees;
            }

            return lstEmployees.Where(ae => astrFilter.Contains(ae.Code)).ToList();
        }
    }
}
