namespace Wrench_SQLBank
{
    /// <summary>
    /// Numbers of the resource management queries in the SQL bank (module RESOURCE), read by CProjects.ManageResource.cs.
    /// </summary>
    public static class CRMSEnumerator
    {
        /// <summary>Reads.</summary>
        public enum SEL_RESOURCEMAN
        {
            SELMASTER_RESOURCE = 1,
            SEL_EMAIL_MAP_DETAIL = 2,
        }

        /// <summary>Deletes.</summary>
        public enum DEL_RESOURCEMAN
        {
            DEL_ORDER_RESOURCES_TIMELOG = 11,
            DEL_ORDERRESOURCES_TS = 12,
            DEL_ORDERRESOURCE = 13,
            DEL_CONFIG_ORDERS_USERS = 14,
            DEL_EMAIL_MAP_DTL = 15,
            DEL_EMAIL_MAP = 16,
            DEL_ORDER_EXTERNAL_RESOURCE = 17,
        }

        /// <summary>Inserts.</summary>
        public enum INS_RESOURCEMAN
        {
            INS_ORDERS_USERS = 21,
        }

        /// <summary>Updates.</summary>
        public enum UPD_RESOURCEMAN
        {
            UPD_ORDERRESOURCES = 31,
        }
    }
}
