namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.31.cs.
    /// </summary>
    public static class SQL_BALANCE_RETRIEVAL
    {
        public const int GET_CUMULATIVE_PERFORMANCE_QTY = 1;
        public const int GET_PARENT_COUNT = 2;
        public const int GET_TASK_DETAILS = 3;
    }
}
