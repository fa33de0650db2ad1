namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CVendorManagement.25.cs.
    /// </summary>
    public static class PRO_VENDOR_PREQUALIFICATION
    {
        public const string EMAIL = "EMAIL";
    }
}
