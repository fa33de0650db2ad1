namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.NeedAutoManualTaskRule.cs.
    /// </summary>
    public static class CResourceDictionary
    {
        public enum SQLValue
        {
            CheckIfValidLoginExists = 1,
        }
    }
}
