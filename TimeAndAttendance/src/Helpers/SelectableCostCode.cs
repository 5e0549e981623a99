/*
 * Makes a cost code selectable in a list, adding nothing to the generic selectable wrapper.
 */
using TimeManagerWebClient.Models;

namespace TimeAndAttendance.Helpers
{
    public class SelectableCostCode : SelectableItem<ApiCostCode>
    {
        public SelectableCostCode(ApiCostCode accCostCode) : base(accCostCode)
        {
        }
    }
}
