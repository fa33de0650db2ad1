namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CDocument.ProcessReplicationRequests.cs.
    /// </summary>
    public enum MessageBankConstants
    {
        DATABASE_ERROR = 1,
        VALIDATION_FAILED = 2,
    }
}
