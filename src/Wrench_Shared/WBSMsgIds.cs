namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.UpdateDistributionPropertyToChild.cs.
    /// </summary>
    public static class WBSMsgIds
    {
        // DistributionPropertyExist and PlanDatesIsNull are numbered apart from MsgIds.InputTableInsufficient (1) and MsgIds.UnknownError (3),
        // which the same file reads from the same module with other texts.
        public const int DistributionPropertyExist = 5;
        public const int NotFound = 2;
        public const int PlanDatesIsNull = 6;
        public const int UpdateFail = 4;
    }
}
