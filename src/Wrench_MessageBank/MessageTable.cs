namespace Wrench_MessageBank
{
    /// <summary>
    /// Message numbers of the message bank grouped by the table (module) they belong to; each value
    /// is the number of a text in Messages/&lt;Module&gt;.txt of the module the caller names.
    /// </summary>
    public static partial class MessageTable
    {
        #region Message groups

        /// <summary>Messages of the Utilities module.</summary>
        public enum UTILITIES_MST_MESSAGES
        {
            DATA_ACCESS_FAILED = 101,
            NO_DATA_FOUND = 102,
            SERVERID_NOT_FOUND = 103,
            INVALID_ID = 104,
            UI_METADATA_FETCH_FAIL = 105,
        }

        /// <summary>Messages of the Project module.</summary>
        public enum PROJECT_MST_MESSAGES
        {
            LINK_PROJECT = 101,
            LINK_ENQUIRY = 102,
        }

        /// <summary>Messages of the WebAccess module.</summary>
        public enum WEBACCESS_MST_MESSAGES
        {
            VALIDATION_FAILED = 101,
            DATA_NOT_FOUND = 102,
            LINK_ACCESS_ONROUTE = 103,
        }

        /// <summary>Messages of the Login module.</summary>
        public enum LOGIN_MST_MESSAGES
        {
            USER_LOGIN_FAILED = 101,
            NO_USER_EXISTS_FOR_USERCODE = 102,
        }

        /// <summary>Messages of the Common module.</summary>
        public enum COMMON_MST_MESSAGES
        {
            USER_DISABLED = 101,
            USER_NOT_VALID = 102,
        }

        #endregion
    }
}
