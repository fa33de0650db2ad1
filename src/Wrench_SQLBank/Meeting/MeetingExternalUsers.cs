namespace Wrench_SQLBank.Meeting
{
    /// <summary>
    /// Column names of MEETING_EXT_USERS that CMeeting.CreateMeeting.cs binds its parameters to.
    /// </summary>
    public static class MeetingExternalUsers
    {
        public const string CREATED_BY = "CREATED_BY";
        public const string CREATED_ON = "CREATED_ON";
        public const string EXTERNAL_EMAIL_ID = "EXTERNAL_EMAIL_ID";
        public const string MEETING_EXT_USER_ID = "MEETING_EXT_USER_ID";
        public const string MEETING_ID = "MEETING_ID";
        public const string USER_TYPE = "USER_TYPE";
    }
}
