namespace Wrench_Shared
{
    /// <summary>
    /// Attendee types of MEETING_USERS (USER_TYPE) as CMeeting.ScheduleEmail.cs reads them.
    /// </summary>
    public static class CRadarEnumerator
    {
        public enum eAttendeesType
        {
            Secretary = (int)CEnumerator.Meeting.MeetingUserTypes.SECRETARY,
        }
    }
}
