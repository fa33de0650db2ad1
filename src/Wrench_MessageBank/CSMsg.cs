namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CDocument.36.cs.
    /// </summary>
    public static class CSMsg
    {
        public const string GENERIC_FATAL_ERROR = "GENERIC_FATAL_ERROR";
        public const string NO_SERVER_PATH_FILE = "NO_SERVER_PATH_FILE";
        public const string OPERATION_FAILED = "OPERATION_FAILED";
        public const string RESTRICTED_REPO_OBJ = "RESTRICTED_REPO_OBJ";
        public const string RESTRICTED_UPDATE_RETENTION_POLICY = "RESTRICTED_UPDATE_RETENTION_POLICY";
        public const string RESTRICTED_UPDATE_RETENTION_POLICY_MAIL = "RESTRICTED_UPDATE_RETENTION_POLICY_MAIL";
    }
}
