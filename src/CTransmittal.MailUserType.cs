namespace PelvaNix
{
    public partial class CTransmittal
    {
        #region Enumerations

        /// <summary>
        /// Categories of the users a transmittal is mailed to (USER_CATEGORY of INPUT_TRANS_MAIL_DETAILS_ADD, kept
        /// as TO_CC_DL, where the search reads 1 as CC): the primary contact, the users notified, the others.
        /// </summary>
        public enum e_MailUserType
        {
            CC_USER = 1,
            NOTIFY_USER = 2,
            OTHER_USER = 3,
        }

        #endregion
    }
}
