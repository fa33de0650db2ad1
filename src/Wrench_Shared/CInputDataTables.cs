namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CPackage.ApprovePackage.cs.
    /// </summary>
    public static class CInputDataTables
    {
        public const string MAIN = "INPUT_MAIN";
    }
}
