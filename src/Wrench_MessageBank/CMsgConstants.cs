namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.121.cs.
    /// </summary>
    public static class CMsgConstants
    {
        public const int Error_DataItemMissing = 1; // REVIEW
        public const int Error_GetSpecLogFailed = 2; // REVIEW
        public const int Error_LogicExecFailed = 3; // REVIEW
        public const int Error_MissingDataInputs = 4; // REVIEW
        public const int Error_NoObjectNull = 5; // REVIEW
        public const int GetPendingTaskListForBulk = 6; // REVIEW
        public const int GetRelevantTaskListForBulk = 7; // REVIEW
        public const int GetTaskEventLog = 8; // REVIEW
        public const int GetTaskEventLogDetails = 9; // REVIEW
    }
}
