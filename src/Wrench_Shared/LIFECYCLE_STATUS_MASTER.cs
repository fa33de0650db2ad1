namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.20.cs, CProjects.66.cs.
    /// </summary>
    public static class LIFECYCLE_STATUS_MASTER
    {
        public const string REV_SERIES_ID = "REV_SERIES_ID";
        public const string STATUS_CODE = "STATUS_CODE";
        public const string The = "The"; // REVIEW
    }
}
