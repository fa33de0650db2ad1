namespace Wrench_SQLBank
{
    /// <summary>Query numbers of the PROJECT_MANAGEMENT module of the SQL bank.</summary>
    public static class NmPROJECT_MANAGEMENT
    {
        /// <summary>Project queries: the value is the query number in the bank file of PROJECT_MANAGEMENT.</summary>
        public enum EnmProjects
        {
            CHK_ORDER_EXIST = 1,
            CHK_ALL_ORDER_EXIST = 2,
            SP_TASK_TYPE_DTLS_PROJ = 3,
            SP_TASK_TYPE_DTLS_PROJ_NEW = 4,
            SP_TASK_TYPE_DTLS_PROJ_GID_NEW = 5,
            SP_TASK_TYPE_DTLS_GID_COUNT = 6,
            SP_TASK_TYPE_DTLS_GID_COUNT_1 = 7,
        }
    }
}
