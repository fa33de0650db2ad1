/*
 * Small enums name the settings, tables, columns, messages and queries used when removing
 * non-project resources from an order. Most have a single member valued 1, so the number alone
 * says little. DocumentRecipientTableAndAliases.LOGIN_NAME, OrderAccessTableAndAliases.LOGIN_NAME
 * and OrderResourceTableAndAliases.LOGIN_NAME are all 1 and differ only by type.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.RemoveNonProjectResources.cs.
    /// </summary>
    public static class CProjectsEnum
    {
        public enum AllowOnlyOrderResAsRecpOnDocSharing
        {
            ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING = 1,
        }
        public enum DisciplineTable
        {
            DISPLN_CODE = 1,
            ORIGIN_ID = 2,
        }
        public enum DocumentRecipientTableAndAliases
        {
            LOGIN_NAME = 1,
        }
        public enum ObjectType
        {
            PROJECT = 1,
        }
        public enum OrderAccessTableAndAliases
        {
            LOGIN_NAME = 1,
        }
        public enum OrderResourceTableAndAliases
        {
            LOGIN_NAME = 1,
        }
        public enum OrderSettingsTableAndAliases
        {
            /// <summary>
            /// BLOCK_TIMESHEET_WITHOUT_RES_BOOKING is 2 here but 1 in TlRestrictMode. Converting
            /// between the two enums must therefore go by name; casting the number across would
            /// give the wrong member.
            /// </summary>
            ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING = 1,
            BLOCK_TIMESHEET_WITHOUT_RES_BOOKING = 2,
        }
        public enum ProjectArchiveTable
        {
            LAST_ARCHIVED_BY = 1,
            LAST_ARCHIVED_ON = 2,
        }
        public enum ProjectMsg
        {
            // CProjects.RemoveNonProjectResources reads BIZLOGIC 9 as CMsgEnum's INVALID_PARM too: this refusal has a number of its own.
            NON_VALID_ORDER_RES_AS_RECP_ON_DOC_SHARING = 16,
        }
        public enum ProjectTable
        {
            ORDER_ID = 1,
        }
        /// <summary>
        /// The numbers do not form a sequence. Most run from 1 to 11, with 7 and 10 unused.
        /// GET_ORDER_SETTINGS, REMOVE_NON_ORDER_RESOURCE_WITH_LOGIN_FIELD_CHECK and
        /// UPD_ORDER_ARCHIVE_FIELD are 30204, 30205 and 30206. Reusing any taken number would make
        /// two members equal.
        /// </summary>
        public enum ProjectsSQL
        {
            CHECK_TL_POSSIBLE_ANONYMOUS = 1,
            CHECK_TL_POSSIBLE_MANAGED = 2,
            DEL_ORDER_ACCESS_WITH_LOGIN = 3,
            DEL_ORDER_DOCUMENT_RECIPIENT_WITH_LOGIN = 4,
            DEL_ORDER_RESOURCE_WITH_LOGIN = 5,
            GET_NON_VALID_ORDER_RES_AS_RECP_ON_DOC_SHARING = 6,
            GET_ORDER_SETTINGS = 30204,
            REMOVE_NON_DOCUMENT_RECIPIENT_WITH_LOGIN_FIELD_CHECK = 8,
            REMOVE_NON_ORDER_ACCESS_WITH_LOGIN_FIELD_CHECK = 9,
            REMOVE_NON_ORDER_RESOURCE_WITH_LOGIN_FIELD_CHECK = 30205,
            REMOVE_ORDER_RESOURCE_WITH_LOGIN_FIELD_CHECK = 11,
            UPD_ORDER_ARCHIVE_FIELD = 30206,
        }
        public enum ResourceBookingTableAndAliases
        {
            ORDER_GROUP_BOOKING_ID = 1,
            ORDER_RESOURCE_BOOKING_ID = 2,
        }
        public enum TableName
        {
            DISCIPLINE_MSTR = 1,
            ORDER_SETTINGS = 2,
        }
        public enum TlRestrictMode
        {
            BLOCK_TIMESHEET_WITHOUT_RES_BOOKING = 1,
        }
    }
}
