namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ManageUserRoles.cs.
    /// </summary>
    public static class CColumns
    {
        public const string COLUMN_LOGIN_NAME = "LOGIN_NAME";
        public const string COLUMN_ORDER_ID = "ORDER_ID";
        public const string COLUMN_USER_GROUP_ID = "USER_GROUP_ID";
    }
}
