namespace Wrench_FileManager
{
    /// <summary>
    /// Names of the input tables of the task-rule and workflow data sets, and of the WBS tables.
    /// </summary>
    public static class CParameter
    {
        #region Input tables

        public const string DST_PRIMARY = "INPUT_MAIN";
        public const string DST_RESOURCES = "INPUT_RESOURCES";
        public const string DST_RULESET_REMOVE = "INPUT_RULE_SET_REMOVE";
        public const string DST_RULEDTL_REMOVE = "INPUT_RULE_REMOVE";

        #endregion

        #region Tables

        public const string TBL_WBS_OBJECTS = "WBS_OBJECTS";
        public const string TBL_WBS_TASK_RULES = "WBS_TASK_RULES";
        public const string TBL_WBS_TASK_RULE_SET = "WBS_TASK_RULE_SET";

        #endregion
    }
}
