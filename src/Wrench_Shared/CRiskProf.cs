namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CRiskManagement.14.cs.
    /// </summary>
    public static class CRiskProf
    {
        public enum eSQLBank
        {
            GetRiskItemDates = 1,
        }
    }
}
