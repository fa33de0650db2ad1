namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.CreateReplicationRequest.cs.
    /// </summary>
    public static class FileReplica
    {
        public enum ReplicationStatus
        {
            REPLICATION_INIT = 1,
        }
    }
}
