namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.IsValidQuery.cs.
    /// </summary>
    public static class NEUTRINO_NGEN_BLOCK_MASTER
    {
        public const string BLOCK_ID = "BLOCK_ID";
        public const string BLOCK_TYPE = "BLOCK_TYPE";
        public const string DATA_TYPE = "DATA_TYPE";
        public const string DISPLAY_ORDER = "DISPLAY_ORDER";
    }
}
