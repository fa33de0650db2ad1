namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMeeting.PublishMeeting.cs.
    /// </summary>
    public static class CDataLib
    {
        public enum Fields
        {
            LOGIN_NAME = 1,
            MEETING_REF_NO = 2,
            STATUS = 3,
        }
    }
}
