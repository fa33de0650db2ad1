namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNotifications.CreateNotificationConfiguration.cs.
    /// </summary>
    public static class CBench
    {
        public static class MESSAGE
        {
            // A null configuration (its caller's comment: "not initialized"), passed no argument: 1 is the file's caught failure, "...: {0}".
            public const int PROCESSING_ERRORS = 2;
        }
    }
}
