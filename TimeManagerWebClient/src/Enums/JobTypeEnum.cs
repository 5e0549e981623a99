/*
 * Job categories numbered from one, so a zero default matches no named member.
 */
namespace TimeManagerWebClient.Enums
{
    public enum JobTypeEnum
    {
        Workshop = 1,
        Travel = 2,
        Site = 3,
        Job = 4
    }
}
