namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMeeting.10.cs.
    /// </summary>
    public static class CWidgetEnumerator
    {
        public static class SEP
        {
            public static class Widget
            {
                public static class CWidgetEnumerator
                {
                    public enum Operations
                    {
                        InsertMeetingNotification = 1,
                    }
                }
            }
        }
    }
}
