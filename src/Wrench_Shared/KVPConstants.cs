namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CRiskManagement.7.cs.
    /// </summary>
    public static class KVPConstants
    {
        /// <summary>The operation a request row carries (its OPERATION_ID): the same numbers as UserActions.</summary>
        public enum OPERATION_ENUMS
        {
            CREATE = UserActions.ADD,
            UPDATE = UserActions.EDIT,
            DELETE = UserActions.DELETE,
        }
    }
}
