namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.CreateDocUserOriginAccess_sae.cs, CDocument.IsFileLinkingEnabled.cs, CProjects.63.cs.
    /// </summary>
    public static class DBFields
    {
        public const string AREA_CODE = "AREA_CODE";
        public const string AREA_RELEASED = "AREA_RELEASED";
        public static class Access
        {
            public const string FileId = "FileId"; // REVIEW
            public const string SkipSecurity = "SkipSecurity"; // REVIEW
        }
        public static class Audit
        {
            public const string ProcessId = "ProcessId"; // REVIEW
        }
        public static class Document
        {
            public const string DocType = "DocType"; // REVIEW
            public const string FileId = "FileId"; // REVIEW
            public const string FileType = "FileType"; // REVIEW
        }
        public const string FileId = "FileId"; // REVIEW
        public const string LOGIN_NAME = "LOGIN_NAME";
        public const string ORDER_ID = "ORDER_ID";
        public const string ORD_AREA_ID = "ORD_AREA_ID";
        public const string OrderID = "OrderID"; // REVIEW
        public static class Origin
        {
            public const string OriginId = "OriginId"; // REVIEW
            public const string ShareType = "ShareType"; // REVIEW
        }
        public const string PARENT_ORD_AREA_ID = "PARENT_ORD_AREA_ID";
        public const string USER_GROUP_ID = "USER_GROUP_ID";
        public static class User
        {
            public const string UserId = "UserId"; // REVIEW
        }
        public const string WEIGHTAGE = "WEIGHTAGE";
        public const string WF_TEAM_ID = "WF_TEAM_ID";
    }
}
