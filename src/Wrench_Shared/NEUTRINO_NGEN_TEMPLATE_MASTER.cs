namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.IsValidQuery.cs.
    /// </summary>
    public static class NEUTRINO_NGEN_TEMPLATE_MASTER
    {
        public const string MODULE_ID = "MODULE_ID";
        public const string TEMPLATE_CODE = "TEMPLATE_CODE";
    }
}
