namespace TimeManagerWebClient.Enums
{
    /// <summary>
    /// SelectJobOnly is 0 and so the default.
    /// </summary>
    public enum JobSelectMethodEnum
    {
        // The user can only select jobs, the cost code is ignored.
        SelectJobOnly,

        // The user must also select a cost code or task when selecting job.
        SelectJobAndCostCode,

        // The user must scan a serial number to identify the phase, then select the operation (job) they are about to work on.
        CaldevanMode
    }
}
