/*
 * Client settings: branding, how employees are chosen, whether codes may hold letters, and on-site
 * and off-site labels.
 */
using TimeManagerWebClient.Enums;

namespace TimeManagerWebClient.Models
{
    public class ApiConfig
    {
        public AppBrandingEnum Branding { get; set; }

        public bool EmployeeCodeIsAlphaNumeric { get; set; }

        public EmployeeSelectMethodEnum EmployeeSelectMethod { get; set; }

        public string GoOnSiteText { get; set; }

        public string GoOffSiteText { get; set; }
    }
}
