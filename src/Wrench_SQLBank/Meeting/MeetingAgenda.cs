namespace Wrench_SQLBank.Meeting
{
    /// <summary>
    /// Column names of MEETING_AGENDA that CMeeting.CreateMeeting.cs binds its parameters to.
    /// </summary>
    public static class MeetingAgenda
    {
        public const string AGENDA_ID = "AGENDA_ID";
        public const string DESCRIPTION = "DESCRIPTION";
        public const string MEETING_ID = "MEETING_ID";
        public const string SL_NO = "SL_NO";
    }
}
