/*
 * Collects SQL text pieces, table and column names, small integers, and nested enums of message,
 * operation, SQL and system object keys. FAIL, SUCCESS and COMPLETED_WITH_NOTHING_TO_SAVE are
 * typed as CEnumerator.ReturnCode, not int, so comparing them with an int needs a cast.
 * CConstant's matching codes are already ints.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.RemoveWFDesignMaster.cs, CMaster.RemoveWFteamMaster.cs, CProjects.ManageUserRoles.cs and others.
    /// </summary>
    public static class CConstants
    {
        /// <summary>
        /// The SQL fragments are bare tokens: SQL_AND and DescString have no spaces around them,
        /// and TopString ends with one. Text built from them therefore needs its own spacing around
        /// AND and DESC but not after TOP.
        /// </summary>
        public const string CLOSE_BRACKET = ")";
        public const string COMMA = ",";
        public const CEnumerator.ReturnCode COMPLETED_WITH_NOTHING_TO_SAVE = CEnumerator.ReturnCode.NoData;
        public const string CONST_LAST_EDITED_BY = "LAST_EDITED_BY";
        public const string CONST_LAST_EDITED_ON = "LAST_EDITED_ON";
        public const string CONST_LOCKED_BY = "LOCKED_BY";
        public const string CONST_LOCKED_ON = "LOCKED_ON";
        public const string CONST_STATUS = "STATUS";
        public const string CONST_TABLE_WF_RUN = "WF_RUN";
        public const string CONST_TABLE_WF_TEAM_MST = "WF_TEAM_MST";
        public const string CONST_WF_TEAM_ID = "WF_TEAM_ID";
        /// <summary>
        /// Holds the same "," as COMMA; the two are separate constants with equal values.
        /// </summary>
        public const string CommaString = ",";
        public const string DISPLAY_COLUMN_LOGIN_NAME = "LOGIN_NAME";
        public const string DISPLAY_COLUMN_OBSOLETED_BY = "OBSOLETED_BY";
        public const string DISPLAY_COLUMN_OBSOLETED_ON = "OBSOLETED_ON";
        public const string DISPLAY_COLUMN_ORDER_ID = "ORDER_ID";
        public const string DISPLAY_COLUMN_ORDER_STATUS = "ORDER_STATUS";
        public const string DISPLAY_COLUMN_TASK_ID = "TASK_ID";
        public const string DISPLAY_COLUMN_TENDER_ID = "TENDER_ID";
        public const string DISPLAY_COLUMN_TENDER_STATUS = "TENDER_STATUS";
        public const string DescString = "DESC";
        public const int ERROR_LEVEL = 1;
        public const CEnumerator.ReturnCode FAIL = CEnumerator.ReturnCode.Failure;
        /// <summary>
        /// Holds -1, the same value as iMoveSpace. NO holds 0, the same as iMoveZero.
        /// </summary>
        public const int INVALID_ID = -1;
        /// <summary>
        /// Message keys numbered 1 to 5 in alphabetical name order. Like OPERATIONS, SQL and
        /// SYSTEM_OBJECTS below, this enum starts at 1 and has no member for 0.
        /// </summary>
        public enum MESSAGES
        {
            OBJECT_IS_NULL = 1,
            OBJECT_LOCKED = 2,
            OBJECT_NOT_FOUND = 3,
            SYSTEM_ERROR = 4,
            WF_IS_ASSOCIATED_WITH_TEAM_MBRS = 5,
        }
        public const int NO = 0;
        public const int ONE = 1;
        public const string OPEN_BRACKET = "(";
        public enum OPERATIONS
        {
            WFDESIGNS_DELETED = 1,
        }
        public const string SINGLE_QUOTE_ENDS = "'";
        /// <summary>
        /// The four keys follow ordinal name order, so the three DELETE_ entries come before the
        /// GET_ entry.
        /// </summary>
        public enum SQL
        {
            DELETE_WORKFLOW_MASTER = 1,
            DELETE_WORKFLOW_OWNERS = 2,
            DELETE_WORKFLOW_STATES_MASTER = 3,
            GET_WORKFLOW_DESIGN_BASE_ITEMS_FOR_DELETION = 4,
        }
        public const string SQL_AND = "AND";
        public const CEnumerator.ReturnCode SUCCESS = CEnumerator.ReturnCode.Success;
        public enum SYSTEM_OBJECTS
        {
            BACK_END_MODULE_CODE = 1,
        }
        public const string TABLE_INPUT_MAIN = "INPUT_MAIN";
        public const string TABLE_NAME_ORDER_MASTER = "ORDER_MASTER";
        public const string TABLE_NAME_ORDER_RESOURCES = "ORDER_RESOURCES";
        public const string TABLE_NAME_TENDER_DTL = "TENDER_DTL";
        public const string TAB_STR = "\t";
        public const string TASKTABLCOL_APPSTATUSCODE = "APP_STATUS_CODE";
        public const string TASKTABLCOL_CLIENTREF = "CLIENT_REF";
        public const string TASKTABLCOL_REVISIONREQUIRED = "REVISION_REQUIRED";
        public const string TASKTABLCOL_STATUS = "STATUS";
        public const string TASKTABL_RECEIVEBACKON = "RECIVE_BACK_ON";
        public const string TASKTABL_RELEASEDBY = "RELEASED_BY";
        public const string TASKTABL_RELEASEDON = "RELEASED_ON";
        public const string TASKTABL_WARNING = "WARNING";
        public const int TWO = 2;
        public const string TopString = "TOP ";
        public const string WBSDETAILSTABL_FLDTASKID = "TASK_ID";
        /// <summary>
        /// The value is "TASK_REVNO" with no underscore between REV and NO. It differs from
        /// CConst.strTaskRevNo ("TASK_REV_NO"), so the two do not name the same column text.
        /// </summary>
        public const string WBSDETAILSTABL_FLDTASKREVNO = "TASK_REVNO";
        public const string WBSDETAILSTABL_WBSDETAILSTABL = "WBS_DETAILS";
        public const string WFRECIEVETABL_SENTDATE = "SENT_DATE";
        public const string WFRECIEVETABL_TABLEALIAS = "TABLE_ALIAS";
        /// <summary>
        /// The Move group gives one value of each type: true, -1, 0, and for sMoveSpace an empty
        /// string, not a space.
        /// </summary>
        public const bool bMoveTrue = true;
        public const int iMoveSpace = -1;
        public const int iMoveZero = 0;
        public const string sMoveSpace = "";
    }
}
