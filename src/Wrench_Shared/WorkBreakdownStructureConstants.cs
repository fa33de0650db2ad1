namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.ChangeTaskLevel.cs.
    /// </summary>
    public enum WorkBreakdownStructureConstants
    {
        // 1 is the exception text CWorkBreakdownStructure.ChangeTaskLevel also asks of TaskManagement: this one takes a number of its own.
        MSG_INVALID_INPUT_PARAMETERS = 14,
        MSG_NONMATCHING_TASKID = 2,
        SQLID_GET_NEXT_SIBLING = 3,
        SQLID_GET_PARENT_NEXT_SIBLING_ID_SLNO = 4,
        SQLID_GET_SLNO_WITH_TASK_LEVEL = 5,
        SQLID_GetTaskBasicInfo = 6,
        SQLID_RET_MAX_CHILD_SLNO = 7,
        SQLID_UPDATE_CHILD_NODE = 8,
        SQLID_UPDATE_NEXT_SIBLING_SLNO = 9,
        SQLID_UPDATE_PARENT_ID_OF_NEW_CHILD = 10,
        SQLID_UPDATE_PARENT_ID_OUTDENT_CASE = 11,
        SQLID_UPDATE_REMAINING_NODE = 12,
        SQLID_UPDATE_TASK_AS_PARENT_TO_CONCURRENT_SIBLING = 13,
    }
}
