namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.10.cs.
    /// </summary>
    public enum ReplicationStatus
    {
        Completed = 1,
        Failed = 2,
        Processing = 3,
    }
}
