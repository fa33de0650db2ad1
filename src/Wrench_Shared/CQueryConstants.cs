namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.GetOrderUserRoles.cs.
    /// </summary>
    public static class CQueryConstants
    {
        public const int GET_ORDER_USER_ROLES = 1;
    }
}
