namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.BetaDistributeResDetails.cs.
    /// </summary>
    public static class FMSQL
    {
        public static class Task
        {
            public static class SQLS
            {
                public const int TASK_BETA_RESOURCE = 1;
                public const int Task_BETA_RESOURCE_FORECAST_DETAILS = 2;
            }
        }
    }
}
