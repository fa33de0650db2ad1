namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateUpdateCR.cs.
    /// </summary>
    public static class CRRequestParent
    {
        public const int CR_FETCH_CONFIG_FAIL = 1;
    }
}
