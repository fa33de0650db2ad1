namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.106.cs.
    /// </summary>
    public static class WBSMsgIds
    {
        public const int DistributionPropertyExist = 1;
        public const int NotFound = 2;
        public const int PlanDatesIsNull = 3;
        public const int UpdateFail = 4;
    }
}
