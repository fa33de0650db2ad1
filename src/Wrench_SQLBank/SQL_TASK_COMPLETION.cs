namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.CalculatePercentageProgress.cs; numbers of their own, as the same file reads WBS 1-3 and
    /// SQL_ROLLUP_PERCENTAGE as other queries.
    /// </summary>
    public static class SQL_TASK_COMPLETION
    {
        public const int GET_RULE_COUNT_FORKEYWORD = 30232;
        public const int GET_RULE_WITH_ACT_FIN_DT = 30233;
        public const int GET_TASK_DETAIL = 30234;
    }
}
