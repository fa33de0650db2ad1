namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>ERPMailSubOperation: the names the callers read (CTender.35.cs).</summary>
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
        /// <summary>RiskCategorySQLs: the names the callers read (CMaster.91.cs).</summary>
        public enum RiskCategorySQLs
        {
            GET_RISK_CATEGORY = 1,
            GET_RISK_CATEGORY_DETAILS = 2,
            RISK_RECORDS_COUNT_FOR_RISK_CATEGORY = 3,
            UPDATE_RISK_CATEGORY = 4,
            UPDATE_RISK_CATEGORY_MATRIX = 5,
            UPDATE_RISK_CATEGORY_SEVERITY = 6,
        }
        /// <summary>QueryNames: the names the callers read (CMail.8.cs).</summary>
        public enum QueryNames
        {
            SQLGETMAILFOLDERINFO = 1,
            SQLGETMAILID = 2,
        }
        /// <summary>ERPContentType: the names the callers read (CTender.35.cs).</summary>
        public enum ERPContentType
        {
            Html = 1,
        }
    }
}
