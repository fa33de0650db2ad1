namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMeeting.GetMeetingTypeOperationLinkDetails.cs.
    /// </summary>
    public static class CMsgNoHub
    {
        public enum MessageNumber
        {
            EXCEPTION_OCCURRED = 1,
            INSUFFICIENT_PARAMETERS_ENTERED = 2,
        }
    }
}
