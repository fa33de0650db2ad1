namespace Wrench_Shared
{
    /// <summary>Constants of the stored flag columns (0/1 values).</summary>
    public static partial class LinkConstants
    {
        /// <summary>A stored boolean flag.</summary>
        public enum BOOLEAN
        {
            False = 0,
            True = 1,
        }
    }
}
