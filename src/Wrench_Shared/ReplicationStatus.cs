namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.ProcessReplicationRequests.cs.
    /// </summary>
    public enum ReplicationStatus
    {
        Completed = 2,
        Failed = 4,
        Processing = 3,
    }
}
