namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.68.cs.
    /// </summary>
    public static class ConstString
    {
        public const char DELIMETER_COMMA = ',';
    }
}
