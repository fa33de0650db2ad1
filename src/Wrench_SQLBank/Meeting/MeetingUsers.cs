/*
 * Nine column-name strings in alphabetical order, each text equal to its identifier.
 */
namespace Wrench_SQLBank.Meeting
{
    /// <summary>
    /// Column names of MEETING_USERS that CMeeting.CreateMeeting.cs binds its parameters to.
    /// </summary>
    public static class MeetingUsers
    {
        public const string ACKNOWLEDGE_ON = "ACKNOWLEDGE_ON";
        public const string BOARD_ID = "BOARD_ID";
        public const string COMMENTS = "COMMENTS";
        public const string CREATED_BY = "CREATED_BY";
        public const string CREATED_ON = "CREATED_ON";
        public const string LOGIN_NAME = "LOGIN_NAME";
        /// <summary>
        /// The same text appears in Meeting and its sibling classes. USER_TYPE likewise matches
        /// MeetingExternalUsers.USER_TYPE.
        /// </summary>
        public const string MEETING_ID = "MEETING_ID";
        public const string STATUS = "STATUS";
        public const string USER_TYPE = "USER_TYPE";
    }
}
