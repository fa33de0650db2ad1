namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMeeting.28.cs.
    /// </summary>
    public enum CStatus
    {
        APPROVED = 1,
    }
}
