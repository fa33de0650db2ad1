namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CPackage.5.cs.
    /// </summary>
    public static class CPackageUsersHistoryColumnsCSV
    {
        public const string RESPONSE = "RESPONSE";
    }
}
