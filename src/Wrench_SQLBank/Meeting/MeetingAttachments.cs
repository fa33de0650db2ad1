namespace Wrench_SQLBank.Meeting
{
    /// <summary>
    /// Column names of MEETING_ATTACHMENTS that CMeeting.CreateMeeting.cs binds its parameters to.
    /// </summary>
    public static class MeetingAttachments
    {
        public const string FILE_ID = "FILE_ID";
        public const string MEETING_ID = "MEETING_ID";
        public const string REMARKS = "REMARKS";
    }
}
