namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNotifications.3.cs.
    /// </summary>
    public static class CBench
    {
        public static class MESSAGE
        {
            public const int PROCESSING_ERRORS = 1;
        }
    }
}
