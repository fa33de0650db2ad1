namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>
        /// The values of a header's IS_PPA_ENABLED flag.
        /// </summary>
        public static class PPAFlag
        {
            public const string Yes = "Y";
            public const string No = "N";
        }
    }
}
