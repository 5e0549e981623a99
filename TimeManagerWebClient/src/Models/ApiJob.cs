/*
 * Job record; ApiJobDetails can be built from one plus a job type.
 */
namespace TimeManagerWebClient.Models
{
    public class ApiJob
    {
        public long ID { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }
    }
}
