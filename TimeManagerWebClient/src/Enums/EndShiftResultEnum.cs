/*
 * Outcome codes for ending a shift, with Success as the zero default.
 */
namespace TimeManagerWebClient.Enums
{
    public enum EndShiftResultEnum
    {
        Success,
        NeedAbsentType
    }
}
