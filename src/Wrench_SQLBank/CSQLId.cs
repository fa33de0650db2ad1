namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CMeeting.cs.
    /// </summary>
    public enum CSQLId
    {
        MEETING_GET_NEXT_ID = 9111,
    }
}
