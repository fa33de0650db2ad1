namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CPackage.ApprovePackage.cs.
    /// </summary>
    public static class CPackageUsersHistoryColumnsCSV
    {
        public const string RESPONSE = "RESPONSE";
    }
}
