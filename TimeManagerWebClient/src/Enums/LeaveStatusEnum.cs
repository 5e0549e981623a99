/*
 * Review state of a leave request; Pending is the zero default value.
 */
namespace TimeManagerWebClient.Enums
{
    public enum LeaveStatusEnum
    {
        Pending,
        Approved,
        Rejected
    }
}
