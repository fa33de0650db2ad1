namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.3.cs.
    /// </summary>
    public static class SecurityEnum
    {
        public enum EntityType
        {
            GROUP = 1,
            ORDER = 2,
            USER = 20,
        }
        public enum OrderProperties
        {
            ORDER_USERS = 1,
        }
    }
}
