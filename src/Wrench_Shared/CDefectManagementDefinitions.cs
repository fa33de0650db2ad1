namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDefectManagement.15.cs.
    /// </summary>
    public static class CDefectManagementDefinitions
    {
        public enum DefectManagementSqlIdentifier
        {
            GET_NCR_GROUP_BY_ID = 1,
            GET_NCR_GROUP_CLOSURE_BY_USER_ID = 2,
            GET_NCR_GROUP_NOTIFIER_BY_USER_ID = 3,
            GET_NCR_GROUP_RESOLVER_BY_USER_ID = 4,
        }
        public enum OperationType
        {
            CC = 1,
            CLOSE_NOTIFICATION = 2,
            FUTURE_CLOSE_NOTIFICATION = 3,
            NOTIFICATION = 4,
            REJECT_NOTIFICATION = 5,
            RESOLVE = 6,
        }
    }
}
