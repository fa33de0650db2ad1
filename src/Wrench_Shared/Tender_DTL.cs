/*
 * String constants for one table: TABLE_NAME holds the table's name and every other constant holds
 * a column name. Each column constant's text is the same as its own name, so the text can go
 * straight into SQL or a DataRow lookup.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Table TENDER_DTL and its column names, as CTender.UpdateTenderProperties.cs reads them.
    /// </summary>
    public static class Tender_DTL
    {
        /// <summary>
        /// The table is TENDER_DTL, which differs from the class name; the location and
        /// specialisation classes follow the same pattern.
        /// </summary>
        public const string TABLE_NAME = "TENDER_DTL";
        public const string BID_END_DATE = "BID_END_DATE";
        public const string BID_OPENING_DATE = "BID_OPENING_DATE";
        public const string BID_START_DATE = "BID_START_DATE";
        public const string BID_SUBMISSION_DATE = "BID_SUBMISSION_DATE";
        public const string COST_CODE_ID = "COST_CODE_ID";
        public const string CURRENCY_ID = "CURRENCY_ID";
        public const string LAST_EDITED_BY = "LAST_EDITED_BY";
        public const string LAST_EDITED_ON = "LAST_EDITED_ON";
        public const string MAX_BID_DECREMENT = "MAX_BID_DECREMENT";
        public const string MIN_BID_DECREMENT = "MIN_BID_DECREMENT";
        public const string REMARKS = "REMARKS";
        public const string SESSION_TIME = "SESSION_TIME";
        public const string TASK_ID = "TASK_ID";
        public const string TENDER_DESCRIPTION = "TENDER_DESCRIPTION";
        /// <summary>
        /// Tender_LOCATION_DTL and Tender_SPECIALISATION_DTL give their TENDER_ID the same text.
        /// </summary>
        public const string TENDER_ID = "TENDER_ID";
        public const string TENDER_REF_NO = "TENDER_REF_NO";
    }
}
