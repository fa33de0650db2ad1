namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CPackage.5.cs.
    /// </summary>
    public static class CInputDataTables
    {
        public const string MAIN = "INPUT_MAIN";
    }
}
