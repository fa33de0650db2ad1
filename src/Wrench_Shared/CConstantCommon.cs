namespace Wrench_Shared
{
    /// <summary>
    /// Common numbers read by CDefectManagement.ValidateCreateSnag.cs.
    /// </summary>
    public static class CConstantCommon
    {
        public const int ZERO = 0;
        public const int ONE = 1;
    }
}
