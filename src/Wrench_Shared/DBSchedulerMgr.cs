namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.Revise.cs.
    /// </summary>
    public static class DBSchedulerMgr
    {
        public enum TransactionTypes
        {
            PUBLISH = 1,
        }
    }
}
