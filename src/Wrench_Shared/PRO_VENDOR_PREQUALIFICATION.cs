namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CVendorManagement.CreateVendorPrequalificationPassword.cs.
    /// </summary>
    public static class PRO_VENDOR_PREQUALIFICATION
    {
        public const string EMAIL = "EMAIL";
    }
}
