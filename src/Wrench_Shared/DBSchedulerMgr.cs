namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.20.cs.
    /// </summary>
    public static class DBSchedulerMgr
    {
        public enum TransactionTypes
        {
            PUBLISH = 1,
        }
    }
}
