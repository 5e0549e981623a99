/*
 * Department record; ApiEmployee.DepartmentID holds this ID, and Selectable marks choosable
 * entries.
 */
namespace TimeManagerWebClient.Models
{
    public class ApiDepartment
    {
        public long ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public bool Selectable { get; set; }
    }
}
