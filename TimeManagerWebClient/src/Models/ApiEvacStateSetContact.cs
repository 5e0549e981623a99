/*
 * Pairs a ContactID with the Evacuated value to set for it.
 */
namespace TimeManagerWebClient.Models
{
    public class ApiEvacStateSetContact
    {
        public long ContactID { get; set; }

        public bool Evacuated { get; set; }
    }
}
