namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateCreateCR.cs.
    /// </summary>
    public static class LIFECYCLE_STATUS_MASTER
    {
        public const string REV_SERIES_ID = "REV_SERIES_ID";
        public const string STATUS_CODE = "STATUS_CODE";
    }
}
