/*
 * Holds the meeting field names, a nested operation enum and the MEETING_ID parameter name, each
 * read by name.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMeeting.RejectMeeting.cs.
    /// </summary>
    public static class CMeetingEnumerator
    {
        public enum Field
        {
            COMMENTS = 1,
            MEETING_REF_NO = 2,
            STATUS = 3,
        }
        public static class SEP
        {
            public static class Meeting
            {
                /// <summary>
                /// This inner class shares the outer class's name, so inside Meeting the simple
                /// name CMeetingEnumerator means this one. Callers reach Operations through the
                /// full path CMeetingEnumerator.SEP.Meeting.CMeetingEnumerator.Operations.
                /// </summary>
                public static class CMeetingEnumerator
                {
                    public enum Operations
                    {
                        ManageQuickNotes = 1,
                        MeetingHeaderUpdate = 30203,
                        MeetingLogGetStepDetail = 3,
                        MeetingUsersDelete = 4,
                        MeetingValidateStructured = 5,
                    }
                }
            }
        }
        public const string paramMeetingId = "MEETING_ID";
    }
}
