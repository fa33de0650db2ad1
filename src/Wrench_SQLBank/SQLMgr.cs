/*
 * Query numbers for the personal-folder lookups, one enum per module. The same number stands in
 * several enums (1 appears in five of them), so a number alone names no query without its enum.
 * UTILITIES pairs most POPULATE queries with a POPULATE_COUNT query whose number is one higher.
 */
namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.GetObjectPersonalFolderDetails.DataRequest.cs.
    /// </summary>
    public static class SQLMgr
    {
        public enum ADMINISTRATION
        {
            GET_PERSONAL_FOLDERS = 1,
            GET_SELECTED_USER = 2,
        }
        public enum CUSTOMIZATION
        {
            GET_CHAR_LIST = 1,
        }
        public enum DOC_MGR
        {
            GET_DOC_COUNTRY_PROJ_IDS = 1,
            GET_DOC_PROJ_IDS_FOR_USER = 2,
            GET_FILTER_ORDER_ID = 3,
            GET_PROJ_SECURITY = 4,
            GET_PROJ_SECURITY_WITH_INDEPENDENT_DOCS = 5,
        }
        public enum ORGANIZATION_STRUCTURE
        {
            GET_USER_LEVEL = 1,
        }
        public enum PROJECT
        {
            /// <summary>
            /// Value 30226. PROJECT has this one member, so no other number in the enum can clash
            /// with it.
            /// </summary>
            GET_ORIGIN_CODE_FOR_LOGIN_USER = 30226,
        }
        public enum PROJECT_FOLDER_OPTIONS
        {
            REPORTING_SUMMARISED_WBS_QUERY = 1,
            REPORTING_WBS_QUERY = 2,
        }
        /// <summary>
        /// Apart from two members, the numbers run from 2 to 41: the first member is 30227 and
        /// GET_BAU_OFF_PARA_FOLDER_POPULATE_COUNT is 42, so 1 and 5 go unused. Every value stays
        /// distinct, which keeps each number mapping back to one name; C# itself would accept
        /// duplicates.
        /// </summary>
        public enum UTILITIES
        {
            /// <summary>
            /// Its count query is 2, not 30228, so this pair does not follow the one-higher
            /// pattern.
            /// </summary>
            GET_ARCHIVED_FOLDER_POPULATE = 30227,
            GET_ARCHIVED_FOLDER_POPULATE_COUNT = 2,
            GET_AREA_CONFIG_INTERNAL = 3,
            GET_BAU_OFF_PARA_FOLDER_POPULATE = 4,
            /// <summary>
            /// 42 rather than 5, the number after its POPULATE query at 4.
            /// </summary>
            GET_BAU_OFF_PARA_FOLDER_POPULATE_COUNT = 42,
            GET_CONTACT_FOLDER_POPULATE = 6,
            GET_CONTACT_FOLDER_POPULATE_COUNT = 7,
            GET_CORRESPONDENCE_FOLDER_POPULATE = 8,
            GET_CORRESPONDENCE_FOLDER_POPULATE_COUNT = 9,
            GET_DOC_REFERENCE_UNION_QUERY = 10,
            GET_FOLDER_CYCLE_POPULATE = 11,
            GET_FOLDER_CYCLE_POPULATE_COUNT = 12,
            GET_ISSUE_HISTORY_FOLDER_POPULATE = 13,
            GET_ISSUE_HISTORY_FOLDER_POPULATE_COUNT = 14,
            GET_MATERIAL_FOLDER_POPULATE = 15,
            GET_MATERIAL_FOLDER_POPULATE_COUNT = 16,
            GET_MESSAGE_FOLDER_POPULATE = 17,
            GET_MESSAGE_FOLDER_POPULATE_COUNT = 18,
            GET_MINUTES_FOLDER_POPULATE = 19,
            GET_MINUTES_FOLDER_POPULATE_COUNT = 20,
            GET_MY_TASK_ASSIGNMENT = 21,
            GET_PROJECT_FOLDER_POPULATE = 22,
            GET_PROJECT_FOLDER_POPULATE_COUNT = 23,
            GET_TASK_DETAILS_FOLDER_POPULATE = 24,
            GET_TASK_DETAILS_FOLDER_POPULATE_COUNT = 25,
            GET_TRANSMITTAL_FOLDER_POPULATE = 26,
            GET_TRANSMITTAL_FOLDER_POPULATE_COUNT = 27,
            GET_TRANSMITTAL_HISTORY_FOLDER_POPULATE = 28,
            GET_TRANSMITTAL_HISTORY_FOLDER_POPULATE_COUNT = 29,
            GET_VENDOR_FOLDER_POPULATE = 30,
            GET_VENDOR_FOLDER_POPULATE_COUNT = 31,
            GET_WBS_FOLDER_POPULATE = 32,
            GET_WBS_FOLDER_POPULATE_COUNT = 33,
            MY_DOC_CHECKED_OUT_POPULATE = 34,
            MY_DOC_CHECKED_OUT_POPULATE_COUNT = 35,
            MY_DOC_DELETED_POPULATE = 36,
            MY_DOC_DELETED_POPULATE_COUNT = 37,
            MY_DOC_IN_PROGRESSS_COMPLETED_POPULATE = 38,
            MY_DOC_IN_PROGRESSS_COMPLETED_POPULATE_COUNT = 39,
            MY_DOC_VERIFY_DIRTY_POPULATE = 40,
            MY_DOC_VERIFY_DIRTY_POPULATE_COUNT = 41,
        }
    }
}
