/*
 * Sixteen column-name strings, each text equal to its identifier, listed alphabetically. The class
 * Meeting sits in the namespace Wrench_SQLBank.Meeting, so code inside namespace Wrench_SQLBank
 * that writes Meeting alone reaches the namespace, not this class.
 */
namespace Wrench_SQLBank.Meeting
{
    /// <summary>
    /// Column names of MEETING that CMeeting.CreateMeeting.cs binds its parameters to.
    /// </summary>
    public static class Meeting
    {
        public const string ADDL_DETAILS = "ADDL_DETAILS";
        public const string CLOSE_ON_ALL_ITEM_CLOSE = "CLOSE_ON_ALL_ITEM_CLOSE";
        public const string CREATED_BY = "CREATED_BY";
        public const string CREATED_ON = "CREATED_ON";
        public const string END_TIME = "END_TIME";
        public const string LAST_EDITED_BY = "LAST_EDITED_BY";
        public const string LAST_EDITED_ON = "LAST_EDITED_ON";
        public const string MEETING_ACCESS_TYPE = "MEETING_ACCESS_TYPE";
        /// <summary>
        /// MEETING_ID recurs with identical text in every other class in this namespace.
        /// </summary>
        public const string MEETING_ID = "MEETING_ID";
        public const string MEETING_REF_NO = "MEETING_REF_NO";
        public const string MEETING_TYPE_ID = "MEETING_TYPE_ID";
        public const string ORDER_ID = "ORDER_ID";
        public const string START_TIME = "START_TIME";
        public const string STATUS = "STATUS";
        public const string SUBJECT = "SUBJECT";
        public const string VENUE = "VENUE";
    }
}
