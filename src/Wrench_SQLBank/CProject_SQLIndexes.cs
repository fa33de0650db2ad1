namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CVendorManagement.25.cs.
    /// </summary>
    public enum CProject_SQLIndexes
    {
        SEL_DUE_DATE_OTP = 30210,
    }
}
