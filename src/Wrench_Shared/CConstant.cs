/*
 * Groups string names for tables, columns and counters into nested static classes by subject,
 * beside a few top-level names and numbers. Several integer codes are casts of
 * CEnumerator.ReturnCode members, so they follow that enum and carry no literals of their own.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CBillOfQuantity.cs, CCost.GetPaymentCashflow.cs, CDocument.AddDocumentBulk.cs and others.
    /// </summary>
    public static class CConstant
    {
        /// <summary>
        /// Column names of a header row; the first revision number is given separately by
        /// Revision.INITIAL_BOQ_REV_NO, which is 0.
        /// </summary>
        public static class BOQHeaderTable
        {
            public const string BOQ_ID = "BOQ_ID";
            public const string CREATED_BY = "CREATED_BY";
            public const string CREATED_ON = "CREATED_ON";
            public const string INT_REV_NO = "INT_REV_NO";
            public const string ORDER_ID = "ORDER_ID";
            public const string ORDER_SPECIALISATION_ID = "ORDER_SPECIALISATION_ID";
        }
        public static class BULK_OPERATION
        {
            public const string COLUMN_PROCESS_COUNT = "PROCESS_COUNT";
            public const string COLUMN_PROCESS_STATUS = "PROCESS_STATUS";
            public const string COLUMN_TOTAL_COUNT = "TOTAL_COUNT";
            public const string ID_COL_BULK_OPERATION = "BULK_OPERATION_ID";
        }
        /// <summary>
        /// Holds the same value as string.Empty, but it is a constant, so it can be used where only
        /// constants are allowed, such as default parameter values, attribute arguments and case
        /// labels.
        /// </summary>
        public const string C_STRING_EMPTY = "";
        public static class CheckList
        {
            public const string TABLE_NAME_CHECKLIST_THREAD_DATA = "CHECKLIST_THREAD_DATA";
        }
        public static class ColumnName
        {
            /// <summary>
            /// ERROR_MESSAGE_ keeps its trailing underscore in the value. PROCESS_STATUS_ has the
            /// underscore only in its field name and holds the same "PROCESS_STATUS" text as
            /// BULK_OPERATION.COLUMN_PROCESS_STATUS.
            /// </summary>
            public const string ERROR_MESSAGE_ = "ERROR_MESSAGE_";
            public const string GENO_KEY = "GENO_KEY";
            public const string PROCESS_STATUS_ = "PROCESS_STATUS";
        }
        /// <summary>
        /// Counter keys, each named NEXT_ followed by the kind of id it gives out.
        /// </summary>
        public static class Counters
        {
            public const string NEXT_BOQ_ID = "NEXT_BOQ_ID";
            public const string NEXT_BOQ_ITEM_ID = "NEXT_BOQ_ITEM_ID";
            public const string NEXT_BOQ_REV_ID = "NEXT_BOQ_REV_ID";
            public const string NEXT_OPERATION_LOG_ID = "NEXT_OPERATION_LOG_ID";
        }
        public static class DOCUMENT
        {
            public const string COLUMN_COMMENTS = "COMMENTS";
            public const string COLUMN_CORR_ID = "CORR_ID";
            public const string COLUMN_DOC_STATUS = "DOC_STATUS";
            public const string COLUMN_FOLLOWUP_DUE_DATE = "FOLLOWUP_DUE_DATE";
            public const string COLUMN_FOLLOWUP_STATUS = "FOLLOWUP_STATUS";
            public const string COLUMN_MAIL_FROM = "MAIL_FROM";
            public const string COLUMN_SKIP_EDIT_SECURITY = "SKIP_EDIT_SECURITY";
            public const string TABLE_NAME_CORRESPONDENCE_RECIPIENTS = "CORRESPONDENCE_RECIPIENTS";
            public const string TABLE_NAME_DOC_CORRESPONDENCE = "DOC_CORRESPONDENCE";
            public const string TABLE_NAME_DOC_INFO = "DOC_INFO";
        }
        public static class Generic
        {
            /// <summary>
            /// Generic.FAIL and Status.ERROR both cast ReturnCode.Failure, so they are always
            /// equal, and both move together if that member's value changes.
            /// </summary>
            public const int FAIL = (int)CEnumerator.ReturnCode.Failure;
        }
        public const string ID_COL_DOC = "IDOC_ID";
        public const string ID_COL_PROCESS = "PROCESS_ID";
        public const string INPUT_MAIN = "INPUT_MAIN";
        public static class Revision
        {
            public const int INITIAL_BOQ_REV_NO = 0;
        }
        public static class Status
        {
            public const int ERROR = (int)CEnumerator.ReturnCode.Failure;
            public const int SUCCESS = (int)CEnumerator.ReturnCode.Success;
        }
        public static class SystemConfigurationTable
        {
            public const string NATIVE_SERVER_ID = "NATIVE_SERVER_ID";
        }
        /// <summary>
        /// A single quote character held as a one-character string, not as a char.
        /// </summary>
        public const string sSqlSingleQuotesTag = "'";
    }
}
