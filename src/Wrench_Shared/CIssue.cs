namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDefectManagement.NotifyIssue.cs.
    /// </summary>
    public enum CIssue
    {
        APPROVER = 1,
        ISSUE_ID = 2,
        ISSUE_STATUS = 3,
        NOTIFICATION_SENT_ON = 4,
        NOTIFICATION_STATUS = 5,
    }
}
