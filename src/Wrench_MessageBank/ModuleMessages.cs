namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.PrevalidateScheduleDates.cs.
    /// </summary>
    public static class ModuleMessages
    {
        public static class CWorkBreakdownStructure
        {
            public const int INVALID_INPUT = 1;
        }
    }
}
