namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CUtility.cs.
    /// </summary>
    public static class MessageTable
    {
        public enum COMMON_MST_MESSAGES
        {
            USER_DISABLED = 1,
            USER_NOT_VALID = 2,
        }
        public enum LOGIN_MST_MESSAGES
        {
            NO_USER_EXISTS_FOR_USERCODE = 1,
            USER_LOGIN_FAILED = 2,
        }
        public enum PROJECT_MST_MESSAGES
        {
            LINK_ENQUIRY = 1,
            LINK_PROJECT = 2,
        }
        public enum UTILITIES_MST_MESSAGES
        {
            DATA_ACCESS_FAILED = 1,
            INVALID_ID = 2,
            NO_DATA_FOUND = 3,
            SERVERID_NOT_FOUND = 4,
            UI_METADATA_FETCH_FAIL = 5,
        }
        public enum WEBACCESS_MST_MESSAGES
        {
            DATA_NOT_FOUND = 1,
            LINK_ACCESS_ONROUTE = 2,
            VALIDATION_FAILED = 3,
        }
    }
}
