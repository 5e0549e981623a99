/*
 * Start-shift outcomes; numeric values differ from the same-named SelectJobsResultEnum members.
 */
namespace TimeManagerWebClient.Enums
{
    public enum StartShiftResultEnum
    {
        Success,
        NeedDepartment,
        ShiftTooSoon
    }
}
