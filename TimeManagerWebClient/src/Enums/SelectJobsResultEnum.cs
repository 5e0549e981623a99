/*
 * Outcome codes for selecting jobs, with Success as the zero default value.
 */
namespace TimeManagerWebClient.Enums
{
    public enum SelectJobsResultEnum
    {
        Success,
        ShiftTooSoon,
        NeedDepartment,
        NeedAddOrReplace
    }
}
