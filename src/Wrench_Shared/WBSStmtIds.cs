namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.UpdateDistributionPropertyToChild.cs.
    /// </summary>
    public static class WBSStmtIds
    {
        public const int GetChildNodeDetailsNameByWBSId = 30023;
        public const int GetPlanDistributionByTaskID = 30024;
        public const int GetWBSInfoById = 3;
        public const int UpdateIsLocked = 4;
    }
}
