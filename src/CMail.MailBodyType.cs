namespace PelvaNix
{
    public partial class CMail
    {
        #region Enums
        /// <summary>
        /// Mail bodies of request-for-information events (sent as the mail's SUB_OPERATION_ID).
        /// </summary>
        public enum MailBodyType
        {
            RFICreate = 1,
            RFIResolved = 2,
            RFIReopen = 3,
            RFIReassign = 4,
            RFIAssigneeChange = 5,
            RFICoordinatorChange = 6,
            RFIDocumentAdd = 7,
            RFIDocumentLink = 8,
        }
        #endregion
    }
}
