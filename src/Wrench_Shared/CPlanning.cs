namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.NeedAutoManualTaskRule.cs.
    /// </summary>
    public static class CPlanning
    {
        public enum MessageBank
        {
            ParametersMissing = 1,
        }
        public enum SQLValue
        {
            FetchCPubInfo = 1,
            FetchTaskDetails = 2,
        }
    }
}
