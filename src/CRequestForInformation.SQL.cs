namespace PelvaNix
{
    public partial class CRequestForInformation
    {
        #region SQL bank numbers
        /// <summary>
        /// Query numbers of the RFI module's SQL bank read by the request checks and updates.
        /// </summary>
        private enum SQLTasks
        {
            VALIDATE_Rfi = 101,
            UPDATE_RFI = 102,
        }

        /// <summary>
        /// Query numbers of the RFI module's SQL bank that list requests and count them.
        /// </summary>
        private enum SQLProcedure
        {
            RFI_LIST_SEL = 111,
            RFI_STATUS_COUNT_SEL = 112,
            RFI_SUMMARY_COUNT_SEL = 113,
        }
        #endregion
    }
}
