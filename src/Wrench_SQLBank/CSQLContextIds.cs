namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CMail.NotifyWrenchXchange.cs.
    /// </summary>
    public static class CSQLContextIds
    {
        public const int QUERY_GET_USERS_ADMIN_ROLES_BY_IDS = 1;
    }
}
