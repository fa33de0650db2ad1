namespace Wrench_SQLBank
{
    /// <summary>
    /// Query numbers of the SQL bank, grouped by the module whose bank holds them.
    /// </summary>
    public static class SqlStatements
    {
        #region Enumerations

        /// <summary>Task scheduling and submission queries of the WBS module.</summary>
        public enum WBS
        {
            SELECT_TASK_DETAILS_ON_ID = 1,
            SUBMIT_TASK_SET_SCHEDULE_OF_THE_SELECTED_TASK_TODO_COUNT_WORK_DATE_WISE = 2,
            SUBMIT_TASK_SET_SCHEDULE_OF_THE_SELECTED_TASK_WORK_DATE_WISE = 3,
            SUBMIT_TASK_SET_ESTIMATED_DURATION_OF_THE_SELECTED_TASK = 4,
            SUBMIT_TASK_UPDATE_ESTIMATED_DURATION_AFTER_AUTOCORRECT = 5,
            SUBMIT_TASK_SELECT_RUN_ID_OF_ACTIVE_WORKFLOW = 6,
            SUBMIT_TASK_UPDATE_STATUS = 7,
            EDIT_TASK_UPDATE_FIND_FORWARD = 8,
            UPDATE_FIND_FORWARD_TASK_COND = 9,
            INSERT_TASK_SELECT_TASK_DETAILS = 10,
        }

        #endregion
    }
}
