namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CDocument_Delete.cs.
    /// </summary>
    public static class PackageSQL
    {
        public static class Package
        {
            public enum DOCUMENT_TABLES
            {
                MARK_DELETED_SUPERSEDED_BY = 1,
            }
        }
    }
}
