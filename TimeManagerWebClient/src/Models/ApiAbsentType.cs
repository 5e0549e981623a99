/*
 * Absent type record; ApiLeave.AbsentTypeID holds a value of this ID.
 */
namespace TimeManagerWebClient.Models
{
    public class ApiAbsentType
    {
        public long ID { get; set; }

        public string Name { get; set; }

        public bool Selectable { get; set; }
    }
}
