/*
 * Defines integer message codes, numbered consecutively from 1 to 19 with no gaps or repeats,
 * grouped under one static class.
 */
namespace PelvaNix
{
    /// <summary>
    /// Message numbers read by CWorkBreakdownStructure.ValidateBetaDistribution.cs.
    /// </summary>
    public static class CClass7BizMessage
    {
        /// <summary>
        /// The numbers 1 to 3 also appear in CClass10BizMessage, so a value only identifies a
        /// message together with the class it came from.
        /// </summary>
        public const int GENERAL_BIZ_EXCEPTION = 1;
        public const int MISSING_TASK_ID = 2;
        public const int SUB_TASK_NOT_UPDATABLE = 3;
        public const int VALIDATE_BETA_ALPHA_INVALID = 4;
        public const int VALIDATE_BETA_ALPHA_MISSING = 5;
        public const int VALIDATE_BETA_BETA_INVALID = 6;
        public const int VALIDATE_BETA_BETA_MISSING = 7;
        public const int VALIDATE_BETA_DISTRIBUTION_TYPE_ETC = 8;
        public const int VALIDATE_BETA_DISTRIBUTION_TYPE_INVALID = 9;
        public const int VALIDATE_BETA_DISTRIBUTION_TYPE_MISSING = 10;
        public const int VALIDATE_BETA_INTERVAL_INVALID = 11;
        public const int VALIDATE_BETA_INTERVAL_MISSING = 12;
        public const int VALIDATE_BETA_PERCENT_COMPLETE = 13;
        public const int VALIDATE_BETA_PROGRESS_TYPE = 14;
        public const int VALIDATE_BETA_QTY_ACTUAL = 15;
        public const int VALIDATE_BETA_QUANTITY_BUDGETED = 16;
        public const int VALIDATE_BETA_STATUS_ON_HOLD = 17;
        public const int VALIDATE_BETA_SUMMARY = 18;
        /// <summary>
        /// This is the highest code, so the next free unique value is 20.
        /// </summary>
        public const int VALIDATE_UDF_FORECAST_DATE_RANGE = 19;
    }
}
