namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.7.cs.
    /// </summary>
    public static class ReferType
    {
        public const int SCREENSHOT = 1;
    }
}
