namespace PelvaNix
{
    /// <summary>
    /// Message numbers read by CWorkBreakdownStructure.ValidateBetaDistribution.cs.
    /// </summary>
    public static class CClass10BizMessage
    {
        public const int VALIDATE_UDF_PLAN_DATE_RANGE = 1;
        public const int VALIDATE_UDF_WEEK_MONTH_REQUIRED = 2;
        public const int VALIDATE_UDF_WEEK_REQUIRED = 3;
    }
}
