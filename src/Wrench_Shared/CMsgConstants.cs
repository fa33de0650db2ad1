/*
 * Int message numbers 1 to 18, each used once and declared in name order, so the numbers do not
 * follow the line order. As constants they are built into callers, and a changed value reaches a
 * caller only once it is rebuilt.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.ValidateUpdateActivityMaster.cs, CWorkBreakdownStructure.GetBulkUpdateTaskList.cs.
    /// </summary>
    public static class CMsgConstants
    {
        /// <summary>
        /// The numbers 10 to 12 come before 1 to 9 only because of name order; every number up to
        /// 18 is taken, so the next free one is 19.
        /// </summary>
        public const int ACTIVITY_DETAILS_ERROR = 10;
        public const int DSIPLANE_DETAILS_INVALID = 11;
        public const int ELEMENT_DUPLICATE = 12;
        public const int Error_DataItemMissing = 1;
        public const int Error_GetSpecLogFailed = 2;
        public const int Error_LogicExecFailed = 3;
        public const int Error_MissingDataInputs = 4;
        public const int Error_NoObjectNull = 5;
        public const int GENERAL_FAILURE_WITH_DETAILS = 13;
        public const int GetPendingTaskListForBulk = 6;
        public const int GetRelevantTaskListForBulk = 7;
        public const int GetTaskEventLog = 8;
        public const int GetTaskEventLogDetails = 9;
        public const int HEADER_ERROR = 14;
        public const int INVALID_ACTIVITY_ID = 15;
        public const int PROJECTTYPE_DETAILS_INVALID = 16;
        public const int WORKFLOW_DETAILS_INVALID = 17;
        public const int WORKFLOW_DUPLICATE = 18;
    }
}
