namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMeeting.ScheduleEmail.cs.
    /// </summary>
    public static class CRadarEnumerator
    {
        public enum eAttendeesType
        {
            Secretary = 1,
        }
    }
}
