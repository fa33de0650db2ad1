/*
 * Numbers thirteen message codes, 1 to 13, each naming a condition about users, cache creation,
 * time zones, data sets, login names or group codes.
 */
namespace PelvaNix
{
    public partial class CUtility
    {
        #region Enumerations

        /// <summary>Message bank numbers of the utility checks (cache, user, time zone and data set checks).</summary>
        public enum MessageCodes
        {
            /// <summary>
            /// The values run from 1 to 13 with no gaps or repeats; a repeated number would make
            /// two names equal.
            /// </summary>
            USER_UNAVAILABLE = 1,
            UTILITY_CREATE_CACHE_ID_INV_TYPE = 2,
            UTILITY_CREATE_CACHE_INP_NULL = 3,
            UTILITY_CREATE_CACHE_INV_TYPE = 4,
            UTILITY_ERR_EXCEPTION = 5,
            UTILITY_INVALID_DATASET = 6,
            UTILITY_TIMEZONE_INVALID = 7,
            UTILITY_USER_INVALID = 8,
            UTILITY_USER_INVALID_DELETED = 9,
            UTILITY_USER_SELECTED_AS_DEACTIVATED_BY_ADMIN = 10,
            UTILITY_USER_SELECTED_AS_DEACTIVATED_BY_USER = 11,
            UTILITY_VALID_LOGIN_NAME_REQD = 12,
            VAL_GROUP_CODE_INVALID = 13,
        }

        #endregion
    }
}
