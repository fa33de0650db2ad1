namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CRiskManagement.ValidateManageRiskConsequenseAnalysis.cs.
    /// </summary>
    public static class KVPConstants
    {
        /// <summary>The operation a request row carries (its OPERATION_ID): 12 create, 13 update, 14 remove, as CRiskManagement.ManageRiskConsequenceAnalysis reads them.</summary>
        public enum OPERATION_ENUMS
        {
            CREATE = 12,
            UPDATE = 13,
            DELETE = 14,
        }
    }
}
