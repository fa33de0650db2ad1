namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.2.cs.
    /// </summary>
    public static class NEUTRINO_TABLES
    {
        public const string NGEN_TEMPLATE_MASTER = "NGEN_TEMPLATE_MASTER";
    }
}
