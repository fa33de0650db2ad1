namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.121.cs.
    /// </summary>
    public static class CMsgConstants
    {
        public const int Error_DataItemMissing = 1;
        public const int Error_GetSpecLogFailed = 2;
        public const int Error_LogicExecFailed = 3;
        public const int Error_MissingDataInputs = 4;
        public const int Error_NoObjectNull = 5;
        public const int GetPendingTaskListForBulk = 6;
        public const int GetRelevantTaskListForBulk = 7;
        public const int GetTaskEventLog = 8;
        public const int GetTaskEventLogDetails = 9;
    }
}
