namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMeeting.28.cs.
    /// </summary>
    public static class CCode
    {
        public const int LOW = 1; // REVIEW
    }
}
