namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CPackage.5.cs.
    /// </summary>
    public static class CPackageColumnsCSV
    {
        public const string APPROVED_ON = "APPROVED_ON";
    }
}
