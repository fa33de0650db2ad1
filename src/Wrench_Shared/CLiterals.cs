namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.ManageRuleCriteria.cs.
    /// </summary>
    public static class CLiterals
    {
        public enum ModuleMessages
        {
            DEFAULT_BIZ_ERROR_MESSAGE = 1,
        }
        public enum SQLPrefixIndex
        {
            DELETE = 1,
            DELETE_DTL = 2,
        }
    }
}
