namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CVendorManagement.CreateVendorPrequalificationPassword.cs.
    /// </summary>
    public static class PRJ_WORK_PACKAGE
    {
        public const string OBJECT_ID = "OBJECT_ID";
        public const string OBJECT_TYPE = "OBJECT_TYPE";
    }
}
