namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CUtility.cs.
    /// </summary>
    public static class LinkConstants
    {
        public enum BOOLEAN
        {
            False = 1,
            True = 2,
        }
    }
}
