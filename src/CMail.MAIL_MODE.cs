namespace PelvaNix
{
    public partial class CMail
    {
        /// <summary>How a mail recipient is named: by user id or by an external e-mail address.</summary>
        public enum MAIL_MODE
        {
            USER_ID = 1,
            ExternalMail_ID = 2,
        }
    }
}
