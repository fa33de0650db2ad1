/*
 * String constants whose values match their own field names: column names and input table names.
 * The input table names come in add and remove sets for groups, users and external users, and the
 * remove set has one extra, unqualified name.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.RemoveOrderLifecycleDistributionOption.cs.
    /// </summary>
    public static class CBEProject
    {
        public const string DIST_LIST_ID = "DIST_LIST_ID";
        public const string EMAIL_ADDRESS_ID = "EMAIL_ADDRESS_ID";
        public const string GROUP_CODE = "GROUP_CODE";
        public const string INPUT_ADD_LCS_DIST_OPTION_GROUP = "INPUT_ADD_LCS_DIST_OPTION_GROUP";
        public const string INPUT_ADD_LCS_DIST_OPTION_USERS = "INPUT_ADD_LCS_DIST_OPTION_USERS";
        public const string INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL = "INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL";
        /// <summary>
        /// This is the one input name that has no add counterpart and no group or user suffix.
        /// </summary>
        public const string INPUT_REMOVE_LCS_DIST_OPTION = "INPUT_REMOVE_LCS_DIST_OPTION";
        public const string INPUT_REMOVE_LCS_DIST_OPTION_GROUP = "INPUT_REMOVE_LCS_DIST_OPTION_GROUP";
        public const string INPUT_REMOVE_LCS_DIST_OPTION_USERS = "INPUT_REMOVE_LCS_DIST_OPTION_USERS";
        public const string INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL = "INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL";
        public const string LOGIN_NAME = "LOGIN_NAME";
        public const string ORDER_ID = "ORDER_ID";
        public const string STATUS_CODE = "STATUS_CODE";
    }
}
