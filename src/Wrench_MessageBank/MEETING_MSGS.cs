namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMeeting.UpdateMeeting.cs.
    /// </summary>
    public enum MEETING_MSGS
    {
        CATCH = 1,
    }
}
