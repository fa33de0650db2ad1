namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.99.cs.
    /// </summary>
    public static class ModuleMessages
    {
        public static class CWorkBreakdownStructure
        {
            public const string INVALID_INPUT = "INVALID_INPUT";
        }
    }
}
