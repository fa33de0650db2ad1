namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CUtility.38.cs.
    /// </summary>
    public static class UIViewPerm
    {
        public const string GENO_KEY = "GENO_KEY";
        public const string INPUT_LINK_DTL = "INPUT_LINK_DTL";
        public const string INPUT_MAIN = "INPUT_MAIN";
        public const string INPUT_VIEW_DTL = "INPUT_VIEW_DTL";
        public const string PROCESS_ID = "PROCESS_ID";
    }
}
