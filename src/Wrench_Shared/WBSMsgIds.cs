namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.106.cs.
    /// </summary>
    public static class WBSMsgIds
    {
        public const int DistributionPropertyExist = 1; // REVIEW
        public const int NotFound = 2; // REVIEW
        public const int PlanDatesIsNull = 3; // REVIEW
        public const int UpdateFail = 4; // REVIEW
    }
}
