namespace PelvaNix
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.108.cs.
    /// </summary>
    public static class CClass10BizMessage
    {
        public const string VALIDATE_UDF_PLAN_DATE_RANGE = "VALIDATE_UDF_PLAN_DATE_RANGE";
        public const string VALIDATE_UDF_WEEK_MONTH_REQUIRED = "VALIDATE_UDF_WEEK_MONTH_REQUIRED";
        public const string VALIDATE_UDF_WEEK_REQUIRED = "VALIDATE_UDF_WEEK_REQUIRED";
    }
}
