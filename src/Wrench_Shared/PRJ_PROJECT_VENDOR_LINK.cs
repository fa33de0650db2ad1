namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CVendorManagement.CreateVendorPrequalificationPassword.cs.
    /// </summary>
    public static class PRJ_PROJECT_VENDOR_LINK
    {
        public const string VENDOR_ID = "VENDOR_ID";
    }
}
