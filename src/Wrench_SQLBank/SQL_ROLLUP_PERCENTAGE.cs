namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.31.cs.
    /// </summary>
    public static class SQL_ROLLUP_PERCENTAGE
    {
        public const int CLEAR_BALANCE_BEFORE_ROLLUP = 1; // REVIEW
        public const int CLEAR_CLIENT_OVERRIDE = 2; // REVIEW
        public const int CLEAR_DURATION_BALANCE_BEFORECAL = 3; // REVIEW
        public const int CLEAR_PERCENTAGE_BEFORE_ROLLUP = 4; // REVIEW
        public const int COMPUTE_AC_VALUE = 5; // REVIEW
        public const int COMPUTE_BUDGETED_VALUE = 6; // REVIEW
        public const int COMPUTE_EV_VALUE = 7; // REVIEW
        public const int COMPUTE_PV_VALUE = 8; // REVIEW
        public const int DELETE_MANUAL_BALANCE = 9; // REVIEW
        public const int DELETE_REMAINING_DURATION = 10; // REVIEW
        public const int GET_CREATED_AT_WHEREDATES = 11; // REVIEW
        public const int GET_OUTPUT_BALANCE_FORSINGLETASK = 12; // REVIEW
        public const int GET_REMAINING_DURATION = 13; // REVIEW
        public const int INSERT_BALANCE_FORSINGLETASK = 14; // REVIEW
        public const int INSERT_PERCENTAGE_FORSINGLETASK = 15; // REVIEW
        public const int POPULATE_ACT_PERCENT_PROGRESS = 16; // REVIEW
        public const int POPULATE_REMAINING_DURATION = 17; // REVIEW
        public const int RE_CALC_DURTN_PERCENT_PROG_BEFORE_ROLLUP = 18; // REVIEW
    }
}
