namespace Wrench_SQLBank.Meeting
{
    /// <summary>
    /// Column names of MEETING_DELIVERABLES that CMeeting.CreateMeeting.cs binds its parameters to.
    /// </summary>
    public static class MeetingDeliverables
    {
        public const string MEETING_ID = "MEETING_ID";
        public const string OBJECT_ID = "OBJECT_ID";
        public const string OBJECT_REV_NO = "OBJECT_REV_NO";
        public const string OBJECT_TYPE = "OBJECT_TYPE";
        public const string REMARKS = "REMARKS";
    }
}
