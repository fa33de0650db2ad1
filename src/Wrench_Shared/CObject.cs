namespace Wrench_Shared
{
    /// <summary>
    /// The base of the business objects (CTimeSheet derives from it), with the enums and numbers of
    /// the tender mails that CTender.GetTenderMailMessage.cs reads through using static.
    /// </summary>
    public class CObject
    {
        public enum ERPContentType
        {
            Html = 1,
        }
        public static class ERPMailMessages
        {
            public const int ERP_MAIL_ERROR1 = 1;
        }
        public enum ERPMailSubOperation
        {
            BidSubmission = 1,
            CloseTender = 2,
            CloseTenderWithAwardPending = 3,
            Invitation = 4,
            LumpSumExtentionOrder = 5,
            ObsoleteTender = 6,
            PublishTender = 7,
            RepublishTender = 8,
            TenderReminder = 9,
        }
        public static class TenderMessages
        {
            public const int MissingRequestParam = 1;
        }
        public static class TenderSQL
        {
            public const int GET_MailTemplate_ByDocId = 1;
        }
    }
}
