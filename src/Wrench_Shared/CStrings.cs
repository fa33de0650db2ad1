namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CVendorManagement.RejectVendorRegistration.cs.
    /// </summary>
    public static class CStrings
    {
        public const string EMPTY_STRING = "";
    }
}
