namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.20.cs, CChangeManagement.5.cs, CChangeManagement.8.cs.
    /// </summary>
    public static class CR_MST
    {
        public const string PRIMARY_KEY = "PRIMARY_KEY";
        public const string STATUS = "STATUS";
        public const string The = "The"; // REVIEW
    }
}
