/*
 * An int-backed enum of message numbers 1 to 12, in the order listed; casting a member to int
 * gives its number.
 */
namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMaster.ValidateCreateDLMaster.cs.
    /// </summary>
    public enum CDMMessageEnum
    {
        /// <summary>
        /// Explicit values keep each number fixed if members are reordered or added.
        /// </summary>
        DISTRIBUTION_LIST_DUPLICATE_RECORDS = 1,
        DIST_LIST_DESC_IS_MANDATORY = 2,
        DIST_LIST_IS_ALREADY_EXIST = 3,
        FIELD_IS_MANDATORY_ERROR = 4,
        GENEALOGY_DOES_NOT_EXIST = 5,
        GENEALOGY_TRANSACTION_TYPE_ERROR = 6,
        GENERIC_DOES_NOT_EXIST = 7,
        GENERIC_SQL_ERROR = 8,
        SQL_ALREADY_CREATED_DL_USER = 9,
        SQL_ALREADY_CREATED_DL_USERS_BY_ID = 10,
        SQL_ALREADY_CREATED_DL_USER_GROUP = 11,
        SQL_ALREADY_CREATED_DL_USER_GROUP_BY_CODE = 12,
    }
}
