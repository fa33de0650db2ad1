namespace Wrench_SQLBank.Meeting
{
    /// <summary>
    /// Column names of the meeting header rows (each constant is its column's name).
    /// </summary>
    public static class Meeting
    {
        #region Columns

        /// <summary>Column ADDL_DETAILS.</summary>
        public const string ADDL_DETAILS = "ADDL_DETAILS";
        /// <summary>Column CLOSE_ON_ALL_ITEM_CLOSE.</summary>
        public const string CLOSE_ON_ALL_ITEM_CLOSE = "CLOSE_ON_ALL_ITEM_CLOSE";
        /// <summary>Column CREATED_BY.</summary>
        public const string CREATED_BY = "CREATED_BY";
        /// <summary>Column CREATED_ON.</summary>
        public const string CREATED_ON = "CREATED_ON";
        /// <summary>Column END_TIME.</summary>
        public const string END_TIME = "END_TIME";
        /// <summary>Column LAST_EDITED_BY.</summary>
        public const string LAST_EDITED_BY = "LAST_EDITED_BY";
        /// <summary>Column LAST_EDITED_ON.</summary>
        public const string LAST_EDITED_ON = "LAST_EDITED_ON";
        /// <summary>Column MEETING_ACCESS_TYPE.</summary>
        public const string MEETING_ACCESS_TYPE = "MEETING_ACCESS_TYPE";
        /// <summary>Column MEETING_ID.</summary>
        public const string MEETING_ID = "MEETING_ID";
        /// <summary>Column MEETING_REF_NO.</summary>
        public const string MEETING_REF_NO = "MEETING_REF_NO";
        /// <summary>Column MEETING_TYPE_ID.</summary>
        public const string MEETING_TYPE_ID = "MEETING_TYPE_ID";
        /// <summary>Column ORDER_ID.</summary>
        public const string ORDER_ID = "ORDER_ID";
        /// <summary>Column START_TIME.</summary>
        public const string START_TIME = "START_TIME";
        /// <summary>Column STATUS.</summary>
        public const string STATUS = "STATUS";
        /// <summary>Column SUBJECT.</summary>
        public const string SUBJECT = "SUBJECT";
        /// <summary>Column VENUE.</summary>
        public const string VENUE = "VENUE";

        #endregion
    }
}
