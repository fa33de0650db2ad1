namespace Wrench_Utilities
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.37.cs.
    /// </summary>
    public static class PersonlFolderTypeId
    {
        public const string AccountStatusUpdate = "AccountStatusUpdate"; // REVIEW
        public const string MyEmail = "MyEmail"; // REVIEW
    }
}
