/*
 * Column-name texts for document access, file linking and area validation, some at top level and
 * some in the nested Access, Audit, Document, Origin and User classes. Several texts appear under
 * more than one name, each as a separate constant. For example, "FILE_ID" is held by FileId,
 * Access.FileId and Document.FileId, and all three must change together to stay equal.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.CreateDocUserOriginAccess_sae.cs, CDocument.IsFileLinkingEnabled.cs, CProjects.ValidateManageArea.cs.
    /// </summary>
    public static class DBFields
    {
        public const string AREA_CODE = "AREA_CODE";
        public const string AREA_RELEASED = "AREA_RELEASED";
        public static class Access
        {
            public const string FileId = "FILE_ID";
            public const string SkipSecurity = "SKIP_SECURITY";
        }
        public static class Audit
        {
            public const string ProcessId = "PROCESS_ID";
        }
        /// <summary>
        /// Inside DBFields, a bare Document means this nested class, so code here must spell out
        /// the full path to reach any other Document type, such as CPLMEnumerator.Document.
        /// </summary>
        public static class Document
        {
            public const string DocType = "DOC_TYPE";
            public const string FileId = "FILE_ID";
            public const string FileType = "FILE_TYPE";
        }
        public const string FileId = "FILE_ID";
        public const string LOGIN_NAME = "LOGIN_NAME";
        public const string ORDER_ID = "ORDER_ID";
        public const string ORD_AREA_ID = "ORD_AREA_ID";
        /// <summary>
        /// OrderID and ORDER_ID are both "ORDER_ID", so either name gives the same text. Changing
        /// only one would make them differ.
        /// </summary>
        public const string OrderID = "ORDER_ID";
        public static class Origin
        {
            public const string OriginId = "ORIGIN_ID";
            public const string ShareType = "SHARE_TYPE";
        }
        public const string PARENT_ORD_AREA_ID = "PARENT_ORD_AREA_ID";
        public const string USER_GROUP_ID = "USER_GROUP_ID";
        public static class User
        {
            public const string UserId = "USER_ID";
        }
        public const string WEIGHTAGE = "WEIGHTAGE";
        public const string WF_TEAM_ID = "WF_TEAM_ID";
    }
}
