namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CMeeting.GetMeetingTypeOperationLinkDetails.cs.
    /// </summary>
    public static class CSQLBankMeta
    {
        public enum CommandID
        {
            MEETING_TYPE_DETAILS = 1,
            MEETING_TYPE_LIST_SEARCH = 30211,
        }
    }
}
