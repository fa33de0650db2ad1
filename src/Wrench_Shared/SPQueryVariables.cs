namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.ProcessReplicationRequests.cs.
    /// </summary>
    public enum SPQueryVariables
    {
        GET_PARENT_SERVER_INFO = 1,
    }
}
