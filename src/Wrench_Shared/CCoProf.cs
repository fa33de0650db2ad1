namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CRiskManagement.GetDeletedRiskList.cs.
    /// </summary>
    public static class CCoProf
    {
        public enum eSQLBank
        {
            GetCoIssueDates = 1,
        }
    }
}
