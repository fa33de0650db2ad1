namespace Wrench_DataContract.Mail
{
    /// <summary>
    /// Numbers the mail requests carry, as CProjects.ManageResource.cs names them.
    /// </summary>
    public static class clsEnumerator
    {
        /// <summary>Content type of a mail header (MailHeader.CONTENT_TYPE).</summary>
        public enum MailContentType
        {
            PURE_HTML = Wrench_Shared.CEnumerator.Mail.MailContentType.HTML,
        }
    }
}
