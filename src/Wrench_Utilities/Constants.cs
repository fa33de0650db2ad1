/*
 * Every member is a compile-time const or an enum value, so callers copy the values in when they
 * are built, and a changed value reaches them only after they are rebuilt. Each string constant in
 * the nested classes holds its own identifier as its text, so renaming only one of the two
 * separates the name from the value.
 */
namespace Wrench_Utilities
{
    /// <summary>
    /// Shared constants: lengths and indexes, the failure value, input table and column names, and
    /// the column names of the part tables (Part.cs reads them through using static, as names).
    /// </summary>
    public static class Constants
    {
        #region Numbers

        public const int LENGTH_NEGATIVE_ONE = -1;
        public const int LENGTH_ZERO = 0;
        public const int LENGTH_ONE = 1;
        public const int LENGTH_THREE = 3;
        /// <summary>
        /// retFAIL and LENGTH_NEGATIVE_ONE are both -1, so a test against one also matches the
        /// other.
        /// </summary>
        public const int retFAIL = -1;

        #endregion

        #region Texts

        /// <summary>
        /// The message is a fixed string with no placeholders, so it reads the same for every
        /// organisation and request.
        /// </summary>
        public const string BOQ_PARTIALY_ENTERED_ITEM_EXISTS = "A partially entered BOQ item exists for this organisation and request.";

        #endregion

        #region Input tables and columns

        public static class InputGeneric
        {
            public const string INPUT_MAIN = "INPUT_MAIN";
            public const string PROCESS_ID = "PROCESS_ID";
        }

        public static class Orders
        {
            public const string ATTACH_DOCUMENT = "ATTACH_DOCUMENT";
            public const string DETACH_DOCUMENT = "DETACH_DOCUMENT";
        }

        public static class Project
        {
            public const string IDOC_ID = "IDOC_ID";
        }

        #endregion

        #region Part columns

        /// <summary>Columns of PART_MASTER (read by name).</summary>
        public enum PART_COL
        {
            /// <summary>
            /// The numbers run from 1 to 44 in the alphabetical order of the names, with no gaps
            /// and no zero. So default(PART_COL) is 0 and names no column, and adding a column in
            /// its alphabetical place would renumber every member after it.
            /// </summary>
            APPROVAL_MODE = 1,
            CLBTR_PART_NO = 2,
            COST = 3,
            CREATED_BY = 4,
            CREATED_ON = 5,
            CURRENCY = 6,
            DIM_VALUE_1 = 7,
            DIM_VALUE_2 = 8,
            DIM_VALUE_3 = 9,
            DIM_VALUE_4 = 10,
            DIM_VALUE_5 = 11,
            DIM_VALUE_6 = 12,
            DIM_VALUE_7 = 13,
            DIM_VALUE_8 = 14,
            DIM_VALUE_9 = 15,
            END_OF_LIFE = 16,
            GENO_KEY = 17,
            IMAGE_FILE_ID = 18,
            INT_REV_NO = 19,
            IS_APPROVAL_REQD = 20,
            IS_ASSEMBLY = 21,
            IS_CIR_REF_REQD = 22,
            IS_CONFIGURABLE = 23,
            LAST_EDITED_BY = 24,
            LAST_EDITED_ON = 25,
            MANUFACTURER_PART_NO = 26,
            PART_DESC = 27,
            PART_LONG_DESC = 28,
            PART_NO = 29,
            PART_STATUS = 30,
            PART_TYPE_ID = 31,
            PERCENT_COMPLETED = 32,
            PLANT_ID = 33,
            REV_NO_INDEX = 34,
            REV_SERIES_ID = 35,
            SHAPE_ID = 36,
            SIZE_DIMENSIONS = 37,
            SOURCE_ID = 38,
            SRV_ID = 39,
            UNIT_WEIGHT = 40,
            UOM_ID = 41,
            VALID_FROM = 42,
            WEIGHT_UOM_ID = 43,
            WORK_FLOW_TEAM_ID = 44,
        }

        /// <summary>Columns of the equipment/part link (read by name).</summary>
        public enum EQUIP_COL
        {
            /// <summary>
            /// Starts at 1 like PART_COL, so the default value 0 of this enum is not a member
            /// either.
            /// </summary>
            PART_ID = 1,
        }

        #endregion

        #region Counts

        /// <summary>Zero: no rows, flag off (CDocument.IsDocumentAccessibleToExternalUsers.cs).</summary>
        public const int NUM_ZERO = 0;

        /// <summary>One: one row, flag on (CDocument.IsDocumentAccessibleToExternalUsers.cs).</summary>
        public const int NUM_ONE = 1;

        #endregion
    }
}
