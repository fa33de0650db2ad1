/*
 * Holds five distinct int ids, 1 through 5, as const fields; their values are compiled into
 * callers, so changing one needs those callers rebuilt.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.ValidateManageUsersInGroup.cs.
    /// </summary>
    public static class ScriptIds
    {
        public const int LOAD_USERNAMES_ASSOCIATED_WITH_USERIDS_AND_GROUPCODE = 1;
        public const int LOAD_USERNAMES_ASSOCIATED_WITH_USERID_GROUPID = 2;
        public const int LOAD_USERNAMES_NOT_ASSOCIATED_WITH_USERIDS = 3;
        public const int LOAD_USERNAMES_NOT_ASSOCIATED_WITH_USERID_GROUPID = 4;
        public const int LOAD_USERNAME_ASSOCIATED_WITH_USERID = 5;
    }
}
