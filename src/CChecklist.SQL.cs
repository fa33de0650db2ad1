namespace PelvaNix
{
    public partial class CChecklist
    {
        #region SQL bank numbers
        /// <summary>
        /// Query numbers of the checklist module's SQL bank that removing a checklist runs.
        /// </summary>
        private static class CFileConstants
        {
            /// <summary>The checklist queries; the value is the query number.</summary>
            public enum ChecklistSQL
            {
                CheckChecklistInUse = 101,
                DeleteChecklistItemDetails = 102,
                DeleteChecklistItemLink = 103,
                DeleteChecklistItem = 104,
                DeleteChecklistDependentItems = 105,
                DeleteChecklistHistory = 106,
                DeleteChecklistActionMail = 107,
                DeleteChecklistActionTask = 108,
                DeleteChecklistActionBilling = 109,
                DeleteChecklistActionRevenueRecognition = 110,
                DeleteChecklistActionInvoiceRule = 111,
                DeleteChecklistActionRule = 112,
                DeleteCheckListDepartmentLink = 113,
                DeleteUserDepartment = 114,
                DeleteChecklistUserGroupLink = 115,
                DeleteFileInfo = 116,
                GetChecklistDescription = 117,
            }
        }
        #endregion
    }
}
