namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.47.cs.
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
