namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CTender.35.cs.
    /// </summary>
    public static class TenderSQL
    {
        public const int GET_MailTemplate_ByDocId = 1;
    }
}
