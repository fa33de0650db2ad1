/*
 * Numbers of the progress-rollup queries as int constants. They run from 1 to 18 in alphabetical
 * order of the names, with one member outside that run.
 */
namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.CalculatePercentageProgress.cs.
    /// </summary>
    public static class SQL_ROLLUP_PERCENTAGE
    {
        public const int CLEAR_BALANCE_BEFORE_ROLLUP = 1;
        public const int CLEAR_CLIENT_OVERRIDE = 2;
        public const int CLEAR_DURATION_BALANCE_BEFORECAL = 3;
        public const int CLEAR_PERCENTAGE_BEFORE_ROLLUP = 4;
        public const int COMPUTE_AC_VALUE = 5;
        public const int COMPUTE_BUDGETED_VALUE = 6;
        public const int COMPUTE_EV_VALUE = 7;
        public const int COMPUTE_PV_VALUE = 8;
        public const int DELETE_MANUAL_BALANCE = 9;
        public const int DELETE_REMAINING_DURATION = 10;
        public const int GET_CREATED_AT_WHEREDATES = 11;
        public const int GET_OUTPUT_BALANCE_FORSINGLETASK = 12;
        public const int GET_REMAINING_DURATION = 13;
        public const int INSERT_BALANCE_FORSINGLETASK = 14;
        public const int INSERT_PERCENTAGE_FORSINGLETASK = 15;
        /// <summary>
        /// 30032 instead of 16, the place this name holds in the alphabetical run. As a result 16
        /// is unused, and no other member shares 30032.
        /// </summary>
        public const int POPULATE_ACT_PERCENT_PROGRESS = 30032;
        public const int POPULATE_REMAINING_DURATION = 17;
        public const int RE_CALC_DURTN_PERCENT_PROG_BEFORE_ROLLUP = 18;
    }
}
