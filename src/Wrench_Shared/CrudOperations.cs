namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.ProcessReplicationRequests.cs.
    /// </summary>
    public static class CrudOperations
    {
        public const string DOC_PROCESSING = "DOC_PROCESSING";
        public const string SP = "SP";
    }
}
