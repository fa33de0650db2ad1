/*
 * Names one table and twenty-one of its columns as string constants; every column constant's value
 * equals its name, and MAIN_TABLE is the only exception.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CRiskManagement.UpdateRisk.cs.
    /// </summary>
    public static class RiskRegisterFields
    {
        /// <summary>
        /// The FUTURE_, NET_ and WORST_ prefixes each come with a consequence, probability and
        /// score constant, nine in all, and each of these is a separate column.
        /// </summary>
        public const string FUTURE_CONSEQUENCE_VALUE = "FUTURE_CONSEQUENCE_VALUE";
        public const string FUTURE_PROBABILITY_VALUE = "FUTURE_PROBABILITY_VALUE";
        public const string FUTURE_SCORE_VALUE = "FUTURE_SCORE_VALUE";
        public const string LAST_EDITED_BY = "LAST_EDITED_BY";
        public const string LAST_EDITED_ON = "LAST_EDITED_ON";
        /// <summary>
        /// MAIN_TABLE sits in alphabetical order among the columns but holds the table name
        /// "RISK_REGISTER_DTL".
        /// </summary>
        public const string MAIN_TABLE = "RISK_REGISTER_DTL";
        public const string NET_CONSEQUENCE_VALUE = "NET_CONSEQUENCE_VALUE";
        public const string NET_PROBABILITY_VALUE = "NET_PROBABILITY_VALUE";
        public const string NET_SCORE_VALUE = "NET_SCORE_VALUE";
        public const string RISK_APPROACH = "RISK_APPROACH";
        public const string RISK_CATEGORY_ID = "RISK_CATEGORY_ID";
        public const string RISK_DESC = "RISK_DESC";
        public const string RISK_DUE_DATE = "RISK_DUE_DATE";
        public const string RISK_ID = "RISK_ID";
        public const string RISK_NAME = "RISK_NAME";
        public const string RISK_NUMBER = "RISK_NUMBER";
        public const string RISK_OWNER = "RISK_OWNER";
        public const string RISK_REMARKS = "RISK_REMARKS";
        public const string RISK_SOURCE_ID = "RISK_SOURCE_ID";
        public const string WORST_CONSEQUENCE_VALUE = "WORST_CONSEQUENCE_VALUE";
        public const string WORST_PROBABILITY_VALUE = "WORST_PROBABILITY_VALUE";
        public const string WORST_SCORE_VALUE = "WORST_SCORE_VALUE";
    }
}
