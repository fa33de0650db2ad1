namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CVendorManagement.25.cs.
    /// </summary>
    public static class PRJ_PROJECT_VENDOR_LINK
    {
        public const string VENDOR_ID = "VENDOR_ID";
    }
}
