namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.GetMasterDetails.cs.
    /// </summary>
    public static class ReferType
    {
        public const int SCREENSHOT = 1;
    }
}
