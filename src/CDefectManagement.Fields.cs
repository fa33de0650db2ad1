/*
 * Defines the database column and table names used by CDefectManagement as string constants, each
 * equal to its own identifier, in three private nested static classes: snag-list columns, the
 * columns for a defect's BOQ items and tasks, and tables. The classes are private to the partial
 * class, so only other parts of CDefectManagement can reach these names.
 */
namespace PelvaNix
{
    public partial class CDefectManagement
    {
        #region Field and table names
        /// <summary>
        /// Columns a snag list is checked against (MakeParm, GetRowCount).
        /// </summary>
        private static class SnagListFields
        {
            /// <summary>
            /// Each value must match the database spelling exactly, because the string is used and
            /// not the constant's name.
            /// </summary>
            public const string DEFECT_CATEGORY_ID = "DEFECT_CATEGORY_ID";
            public const string DEFECT_TYPE = "DEFECT_TYPE";
            public const string IDOC_ID = "IDOC_ID";
            public const string ORDER_ID = "ORDER_ID";
            public const string ORD_AREA_ID = "ORD_AREA_ID";
            public const string ORIGIN_ID = "ORIGIN_ID";
            public const string SPECIALISATION_ID = "SPECIALISATION_ID";
            public const string USER_ID = "USER_ID";
        }

        /// <summary>
        /// Columns a defect's BOQ items and tasks are checked against.
        /// </summary>
        private static class DefectFields
        {
            public const string BOQ_ITEM_ID = "BOQ_ITEM_ID";
            public const string BOQ_ITEM_TYPE = "BOQ_ITEM_TYPE";
            public const string SNAG_REF_NO = "SNAG_REF_NO";
            public const string TASK_ID = "TASK_ID";
        }

        /// <summary>
        /// Tables the snag list checks count rows of.
        /// </summary>
        private static class Table
        {
            /// <summary>
            /// These are bare table names with no schema prefix.
            /// </summary>
            public const string BOQ_ITEM_DTL = "BOQ_ITEM_DTL";
            public const string DEFECT_CATEGORY_MASTER = "DEFECT_CATEGORY_MASTER";
            public const string DOC_INFO = "DOC_INFO";
            public const string ORDER_AREA = "ORDER_AREA";
            public const string ORIGIN = "ORIGIN";
            public const string SPECIALISATION_MASTER = "SPECIALISATION_MASTER";
            public const string WBS_DETAILS = "WBS_DETAILS";
        }
        #endregion
    }
}
