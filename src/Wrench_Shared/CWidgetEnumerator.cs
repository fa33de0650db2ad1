/*
 * Holds one enum, reached as CWidgetEnumerator.SEP.Widget.CWidgetEnumerator.Operations. Inside
 * Widget the inner class hides the outer class of the same name, so a bare CWidgetEnumerator there
 * means the inner one.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMeeting.RejectMeeting.cs.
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
