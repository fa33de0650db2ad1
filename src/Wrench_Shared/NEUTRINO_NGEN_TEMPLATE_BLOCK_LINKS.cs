namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.IsValidQuery.cs.
    /// </summary>
    public static class NEUTRINO_NGEN_TEMPLATE_BLOCK_LINKS
    {
        public const string BLOCK_ID = "BLOCK_ID";
        public const string DEPENDENT_BLOCK_ID = "DEPENDENT_BLOCK_ID";
    }
}
