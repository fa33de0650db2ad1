/*
 * Eleven numbers in one top-level enum, with no state or methods.
 */
namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CMeeting.UpdateMeeting.cs.
    /// </summary>
    public enum MEETING_SQLS
    {
        DELETE_MEETING_AGENDA = 1,
        /// <summary>
        /// This member holds 30223, while the others take 1 and 3 to 11, so no member is 2.
        /// </summary>
        DELETE_MEETING_ATTACHMENTS = 30223,
        DELETE_MEETING_DELIVERABLES = 3,
        DELETE_MEETING_USERS = 4,
        DELETE_MEETING_USERS_EXTERNAL = 5,
        SEND_MEETING_DETAILS_EMAIL = 6,
        SEND_MEETING_USER_ADDED_EMAIL = 7,
        UPDATE_MEETING_AGENDA = 8,
        UPDATE_MEETING_HEADER = 9,
        UPDATE_MEETING_USER_EXTERNAL_TIME = 10,
        UPDATE_MEETING_USER_TIME = 11,
    }
}
