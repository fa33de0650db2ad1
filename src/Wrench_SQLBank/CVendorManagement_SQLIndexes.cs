namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CVendorManagement.CreateVendorPrequalificationPassword.cs.
    /// </summary>
    public enum CVendorManagement_SQLIndexes
    {
        SEL_PROJECT_VENDOR_LINK = 1,
        SEL_VENDOR_PREQUAL_MAIL = 2,
    }
}
