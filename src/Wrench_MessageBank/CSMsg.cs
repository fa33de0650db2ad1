/*
 * Six untyped int message numbers, 1 to 6 in alphabetical order of their names. As consts, each
 * value is copied into every caller at compile time.
 */
namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CDocument.ManageFile.cs.
    /// </summary>
    public static class CSMsg
    {
        public const int GENERIC_FATAL_ERROR = 1;
        public const int NO_SERVER_PATH_FILE = 2;
        public const int OPERATION_FAILED = 3;
        public const int RESTRICTED_REPO_OBJ = 4;
        public const int RESTRICTED_UPDATE_RETENTION_POLICY = 5;
        public const int RESTRICTED_UPDATE_RETENTION_POLICY_MAIL = 6;
    }
}
