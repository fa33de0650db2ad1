/*
 * Names seven columns as string constants, each equal to its own name.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.IsValidQuery.cs.
    /// </summary>
    public static class NEUTRINO_NGEN_TEMPLATE_BLOCK_DETAILS
    {
        /// <summary>
        /// BLOCK_ID holds the same text as the BLOCK_ID constants of NEUTRINO_NGEN_BLOCK_MASTER and
        /// NEUTRINO_NGEN_TEMPLATE_BLOCK_LINKS.
        /// </summary>
        public const string BLOCK_ID = "BLOCK_ID";
        public const string DEPENDENT_QUERY = "DEPENDENT_QUERY";
        public const string END_NO = "END_NO";
        public const string MAPPING_FIELD = "MAPPING_FIELD";
        public const string NEXT_NO = "NEXT_NO";
        public const string REVERSE_MAPPING_FIELD = "REVERSE_MAPPING_FIELD";
        public const string START_NO = "START_NO";
    }
}
