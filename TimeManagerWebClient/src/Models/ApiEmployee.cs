/*
 * Employee record, found by ID, code or RFID value, with a leave balance and a department.
 */
namespace TimeManagerWebClient.Models
{
    public class ApiEmployee
    {
        public long ID { get; set; }

        public string Code { get; set; }

        public string Rfid { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// Decimal avoids binary rounding for fractional hours such as 0.1.
        /// </summary>
        public decimal LeaveHours { get; set; }

        public long DepartmentID { get; set; }
    }
}
