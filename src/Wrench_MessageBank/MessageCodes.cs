namespace Wrench_MessageBank
{
    /// <summary>
    /// Message numbers the callers pass as MessageCodes.X.GetHashCode() (the number itself) with the
    /// module they name; each is the number of a text in Messages/&lt;Module&gt;.txt.
    /// </summary>
    public enum MessageCodes
    {
        API_REQUEST_MISSING = 201,
        USER_UNAVAILABLE = 202,
        UTILITY_CREATE_CACHE_ID_INV_TYPE = 203,
        UTILITY_CREATE_CACHE_INP_NULL = 204,
        UTILITY_CREATE_CACHE_INV_TYPE = 205,
        UTILITY_ERR_EXCEPTION = 206,
        UTILITY_INVALID_DATASET = 207,
        UTILITY_TIMEZONE_INVALID = 208,
        UTILITY_USER_INVALID = 209,
        UTILITY_USER_INVALID_DELETED = 210,
        UTILITY_USER_SELECTED_AS_DEACTIVATED_BY_ADMIN = 211,
        UTILITY_USER_SELECTED_AS_DEACTIVATED_BY_USER = 212,
        UTILITY_VALID_LOGIN_NAME_REQD = 213,
        VAL_GROUP_CODE_INVALID = 214,
        Exception = 20482,
        EXCEPTION_MESSAGE = 20483,
        JSON_SYNTAX_EXCEPTION = 20484,
    }
}
