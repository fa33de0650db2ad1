namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNotifications.5.cs.
    /// </summary>
    public static class XMLConstants
    {
        public const string PROCESSING_COMPLETE = "PROCESSING_COMPLETE";
        public const string PROCESSING_ERROR = "PROCESSING_ERROR";
    }
}
