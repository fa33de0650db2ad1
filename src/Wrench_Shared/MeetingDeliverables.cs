namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMeeting.3.cs.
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
