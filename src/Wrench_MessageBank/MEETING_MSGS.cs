namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMeeting.5.cs.
    /// </summary>
    public enum MEETING_MSGS
    {
        CATCH = 1,
    }
}
