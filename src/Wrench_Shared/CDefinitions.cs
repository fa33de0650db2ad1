/*
 * Gathers constants for the document object security check: return codes, document statuses,
 * failure and violation codes, query identifiers and security key strings. The DBM_ and
 * DOC_STATUS_ constants copy numbers from enums, so code comparing ints and code comparing enum
 * values agree.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CSecurity.CheckDocumentObjectSecurity.cs.
    /// </summary>
    public static class CDefinitions
    {
        public enum CORRESPONDENCE_SOURCE_CONSTANT
        {
            EXTERNAL_USER_CREATED = 1,
        }
        /// <summary>
        /// DBM_SUCCESS and DBM_FAILURE are typed as CEnumerator.ReturnCode, so they compare with a
        /// returned code without a cast.
        /// </summary>
        public const CEnumerator.ReturnCode DBM_FAILURE = CEnumerator.ReturnCode.Failure;
        public const int DBM_SQL_EQUAL = (int)CEnumerator.DBManager.DBOperators.Equal;
        public const CEnumerator.ReturnCode DBM_SUCCESS = CEnumerator.ReturnCode.Success;
        /// <summary>
        /// The int codes from DOC_FAIL_OBJECT to WRENCH_SECURITY_VIOLATION_ORDER_LEVEL run 1 to 17
        /// with no repeat, mixing failure codes and SQL identifiers in one numbering; a new one
        /// needs an unused number.
        /// </summary>
        public const int DOC_FAIL_OBJECT = 1;
        public const int DOC_FAIL_SELECT = 2;
        public enum DOC_STATUS
        {
            DOC_STATUS_DRAFT = 1,
            DOC_STATUS_INCOMING_OFFICIAL = 2,
        }
        /// <summary>
        /// Each is the int cast of its DOC_STATUS member, so it stays equal to the enum if that is
        /// renumbered.
        /// </summary>
        public const int DOC_STATUS_DRAFT = (int)DOC_STATUS.DOC_STATUS_DRAFT;
        public const int DOC_STATUS_INCOMING_OFFICIAL = (int)DOC_STATUS.DOC_STATUS_INCOMING_OFFICIAL;
        public const int ERROR_WRENCH_INVALID_PARAMETER_PASSED_TO_API = 3;
        public const string INBOX_SQL_QUERY_FOROPEN = "0";   // the STATUS of an open (pending) workflow item, as CSecurity.CheckDocumentObjectSecurity filters the active stages with it
        /// <summary>
        /// Each string key equals its own constant name.
        /// </summary>
        public const string LC_STATUS_NOT_APPROVED = "LC_STATUS_NOT_APPROVED";
        public const string ROUTE_SUBTYPE_REVIEW_AND_APPROVE = "ROUTE_SUBTYPE_REVIEW_AND_APPROVE";
        public const int SECURITY_FAIL_GENOKEY_STRING = 4;
        public const int SECURITY_INCORRECT_DEPENDENCY_ON_OBJECT = 5;
        public const string SEC_DOC_TYPE_ASSIGN_ASSROUTERS_NORB = "SEC_DOC_TYPE_ASSIGN_ASSROUTERS_NORB";
        public const string SEC_DOC_TYPE_ASSIGN_ASSROUTER_TO_STAGE_NORB = "SEC_DOC_TYPE_ASSIGN_ASSROUTER_TO_STAGE_NORB";
        public const string SEC_DOC_TYPE_ROADMAP_NORB = "SEC_DOC_TYPE_ROADMAP_NORB";
        public const string SEC_DOC_TYPE_ZDOK_POST_NORB = "SEC_DOC_TYPE_ZDOK_POST_NORB";
        public const int SQL_ERR_IN_GET_DATA = 6;
        public const int SQL_ID_CHECK_ACTIVE_USERS_GROUP_FOR_OBJECT_SECURITY = 7;
        public const int SQL_ID_DOCUMENT_SELECT_SINGLE = 8;
        public const int SQL_ID_NETWORK_DOCUMENT_VIEWER_INFO = 9;
        public const int WORK_ERR_FAIL_WORK_ROUTING_INFO = 10;
        public const int WRENCH_SECURITY_CANCEL_CHECKED_OUT_OR_MODIFY_BITS_SET = 11;
        public const int WRENCH_SECURITY_INBOX_OBJECT = 12;
        public const int WRENCH_SECURITY_PROPAGATE_DELETE_OR_MODIFY_BITS_SET = 13;
        public const int WRENCH_SECURITY_PROPAGATE_DELETE_OR_MODIFY_BITS_SET_SPM = 14;
        public const int WRENCH_SECURITY_VIOLATION = 15;
        public const int WRENCH_SECURITY_VIOLATION_DOCUMENT = 16;
        public const int WRENCH_SECURITY_VIOLATION_ORDER_LEVEL = 17;
    }
}
