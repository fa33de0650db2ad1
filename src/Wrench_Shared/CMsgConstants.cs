namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.23.cs, CWorkBreakdownStructure.121.cs.
    /// </summary>
    public static class CMsgConstants
    {
        public const string ACTIVITY_DETAILS_ERROR = "ACTIVITY_DETAILS_ERROR";
        public const string DSIPLANE_DETAILS_INVALID = "DSIPLANE_DETAILS_INVALID";
        public const string ELEMENT_DUPLICATE = "ELEMENT_DUPLICATE";
        public const int Error_DataItemMissing = 1;
        public const int Error_GetSpecLogFailed = 2;
        public const int Error_LogicExecFailed = 3;
        public const int Error_MissingDataInputs = 4;
        public const int Error_NoObjectNull = 5;
        public const string GENERAL_FAILURE_WITH_DETAILS = "GENERAL_FAILURE_WITH_DETAILS";
        public const int GetPendingTaskListForBulk = 6;
        public const int GetRelevantTaskListForBulk = 7;
        public const int GetTaskEventLog = 8;
        public const int GetTaskEventLogDetails = 9;
        public const string HEADER_ERROR = "HEADER_ERROR";
        public const string INVALID_ACTIVITY_ID = "INVALID_ACTIVITY_ID";
        public const string PROJECTTYPE_DETAILS_INVALID = "PROJECTTYPE_DETAILS_INVALID";
        public const string WORKFLOW_DETAILS_INVALID = "WORKFLOW_DETAILS_INVALID";
        public const string WORKFLOW_DUPLICATE = "WORKFLOW_DUPLICATE";
    }
}
