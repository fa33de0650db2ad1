namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMail.4.cs.
    /// </summary>
    public static class MailConfig
    {
        public const string SUBJECT_PREFIX = "SUBJECT_PREFIX";
    }
}
