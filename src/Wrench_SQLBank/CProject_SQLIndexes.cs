namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CVendorManagement.CreateVendorPrequalificationPassword.cs.
    /// </summary>
    public enum CProject_SQLIndexes
    {
        SEL_DUE_DATE_OTP = 30210,
    }
}
