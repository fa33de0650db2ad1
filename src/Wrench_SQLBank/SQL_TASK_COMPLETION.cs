namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.31.cs.
    /// </summary>
    public static class SQL_TASK_COMPLETION
    {
        public const int GET_RULE_COUNT_FORKEYWORD = 1;
        public const int GET_RULE_WITH_ACT_FIN_DT = 2;
        public const int GET_TASK_DETAIL = 3;
    }
}
