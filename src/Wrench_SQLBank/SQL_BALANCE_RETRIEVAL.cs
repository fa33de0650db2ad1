namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.CalculatePercentageProgress.cs; numbers of their own, as the same file reads WBS 1-3 and
    /// SQL_ROLLUP_PERCENTAGE as other queries.
    /// </summary>
    public static class SQL_BALANCE_RETRIEVAL
    {
        public const int GET_CUMULATIVE_PERFORMANCE_QTY = 30229;
        public const int GET_PARENT_COUNT = 30230;
        public const int GET_TASK_DETAILS = 30231;
    }
}
