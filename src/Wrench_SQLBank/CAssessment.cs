namespace Wrench_SQLBank
{
    /// <summary>
    /// Query numbers of the Assessment module's SQL bank.
    /// </summary>
    public static class CAssessment
    {
        #region Enumerations

        /// <summary>Joint measurement sheet writes.</summary>
        public enum JointMeasurementSheetSQLs
        {
            DeleteItemDtls = 1,
            DeleteAttachments = 2,
            DeleteHeader = 3,
            UpdateHeader = 4,
            DeleteAttachment = 5,
            UpdateAttachment = 6,
            DeleteItem = 7,
            UpdateItem = 8,
            DeleteRefDetail = 9,
        }

        #endregion
    }
}
