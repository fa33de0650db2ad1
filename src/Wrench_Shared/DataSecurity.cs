/*
 * Nests one enum, DataSecurity.CEnumerator.ObjectSecuritySQLIds, whose four members take the
 * distinct values 1 through 4, so any plain int holding one of them maps back to exactly one name.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.BulkReplace.cs.
    /// </summary>
    public static class DataSecurity
    {
        public static class CEnumerator
        {
            public enum ObjectSecuritySQLIds
            {
                GET_DOCINFO_ALL_ORDER_SECURITY_QRY = 1,
                GET_MOD_CAN_VIEW = 2,
                GET_MOD_CAN_VIEW_PROJ_INDEP = 3,
                GET_PROJECT_SECURITY_QRY = 4,
            }
        }
    }
}
