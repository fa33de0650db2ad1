namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CRiskManagement.GetDeletedRiskList.cs.
    /// </summary>
    public static class CRiskProf
    {
        public enum eSQLBank
        {
            GetRiskItemDates = 1,
        }
    }
}
