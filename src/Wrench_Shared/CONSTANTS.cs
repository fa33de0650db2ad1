/*
 * String names for tables and columns: each value is its identifier with the COLUMN_, DOC_ or
 * TABLE_ prefix dropped, so COLUMN_OBJECT_ID is OBJECT_ID and TABLE_INPUT_MAIN is INPUT_MAIN.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateCreateCR.cs.
    /// </summary>
    public static class CONSTANTS
    {
        public const string COLUMN_CAUSE_CODE = "CAUSE_CODE";
        public const string COLUMN_CHAR_FIELD = "CHAR_FIELD";
        public const string COLUMN_CHAR_VALUE = "CHAR_VALUE";
        public const string COLUMN_CR_CATEGORY = "CR_CATEGORY";
        public const string COLUMN_CR_MODE = "CR_MODE";
        public const string COLUMN_CR_REF_NO = "CR_REF_NO";
        public const string COLUMN_IS_LCS_USER_REV_NO_OVERRIDEN = "IS_LCS_USER_REV_NO_OVERRIDEN";
        public const string COLUMN_LOV_ID = "LOV_ID";
        public const string COLUMN_NEXT_LCS_CODE = "NEXT_LCS_CODE";
        public const string COLUMN_NEXT_LCS_REV_SERIES_ID = "NEXT_LCS_REV_SERIES_ID";
        public const string COLUMN_NEXT_REV_NO_INDEX = "NEXT_REV_NO_INDEX";
        public const string COLUMN_NEXT_USER_REV_NO_INDEX = "NEXT_USER_REV_NO_INDEX";
        public const string COLUMN_OBJECT_ID = "OBJECT_ID";
        public const string COLUMN_OBJECT_REV_NO = "OBJECT_REV_NO";
        public const string COLUMN_OBJECT_TYPE = "OBJECT_TYPE";
        public const string COLUMN_ORDER_ID = "ORDER_ID";
        public const string COLUMN_PROCESS_ID = "PROCESS_ID";
        /// <summary>
        /// DOC_ is dropped once, so DOC_DOC_STATUS gives DOC_STATUS. DOC_USER_REV_NO_INDEX gives
        /// USER_REV_NO_INDEX, which differs from the text of COLUMN_NEXT_USER_REV_NO_INDEX only by
        /// NEXT_, so picking the wrong constant still compiles and gives the other name.
        /// </summary>
        public const string DOC_DOC_STATUS = "DOC_STATUS";
        public const string DOC_REV_SERIES_ID = "REV_SERIES_ID";
        public const string DOC_USER_REV_NO_INDEX = "USER_REV_NO_INDEX";
        public const string DOC_USER_REV_NO_VALUE = "USER_REV_NO_VALUE";
        public const string DOC_USER_REV_SERIES_ID = "USER_REV_SERIES_ID";
        /// <summary>
        /// Table names drop their prefix too; TABLE_INPUT_PROPERTIES is INPUT_PROPERTIES.
        /// </summary>
        public const string TABLE_INPUT_CR_OBJECTS = "INPUT_CR_OBJECTS";
        public const string TABLE_INPUT_MAIN = "INPUT_MAIN";
        public const string TABLE_INPUT_PROPERTIES = "INPUT_PROPERTIES";
    }
}
