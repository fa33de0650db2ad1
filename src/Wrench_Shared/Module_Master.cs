/*
 * Nests the CostCode enum inside Module_Master; its seven members are in alphabetical order and
 * numbered 1 through 7 in that order.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.UpdateCostCode.cs.
    /// </summary>
    public static class Module_Master
    {
        public enum CostCode
        {
            COSTCODEALREADYEXISTS = 1,
            INVALIDCOSTCODE = 2,
            INVALIDCOSTCODEDATA = 3,
            INVALIDCOSTCODEID = 4,
            INVALIDCOSTCODEIDPARENTID = 5,
            NOCOSTCODE = 6,
            UPTOMAXLEVEL = 7,
        }
    }
}
