namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.IsValidQuery.cs.
    /// </summary>
    public static class NEUTRINO_TABLES
    {
        public const string NGEN_TEMPLATE_MASTER = "NGEN_TEMPLATE_MASTER";
    }
}
