namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateCreateCR.cs.
    /// </summary>
    public static class REV_SERIES_DTL_MSTR
    {
        public const string INTERNAL_REV_NO = "INTERNAL_REV_NO";
    }
}
