namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMail.UpdateBatchMailId.cs.
    /// </summary>
    public static class MailConfig
    {
        public const string SUBJECT_PREFIX = "SUBJECT_PREFIX";
    }
}
