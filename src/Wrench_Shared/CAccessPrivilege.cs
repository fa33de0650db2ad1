namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.NeedAutoManualTaskRule.cs.
    /// </summary>
    public static class CAccessPrivilege
    {
        public enum SQLValue
        {
            FetchAccessPrivForAutoAssign = 1,
        }
    }
}
