namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.IsValidQuery.cs.
    /// </summary>
    public static class NEUTRINO_REQUESTS
    {
        public const int NGEN_GET_BLKTYPE_FROM_BLOCK_MASTER = 1;
        public const int NGEN_GET_BLOCK_TYPE = 2;
        public const int NGEN_GET_FIELD_TYPE = 3;
    }
}
