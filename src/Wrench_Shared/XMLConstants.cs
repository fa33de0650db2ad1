namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNotifications.GetNotificationDetails.cs.
    /// </summary>
    public static class XMLConstants
    {
        public const int PROCESSING_COMPLETE = (int)CEnumerator.ReturnCode.Success;
        public const int PROCESSING_ERROR = (int)CEnumerator.ReturnCode.Failure;
    }
}
