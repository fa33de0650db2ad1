/*
 * Holds the integer query numbers that callers pass to three query banks, one nested static class
 * per bank.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Query numbers of the document, global-definition and project banks read by CDocument.CheckDuplicateFileName.cs.
    /// </summary>
    public partial class CEnumeratorBase
    {
        /// <summary>
        /// Numbers repeat across banks: 2 is both DELETE_DOC_MASTER_VERSION and
        /// GET_DOC_GENEALOGY_REV_SERIES. A number therefore means nothing without the class it
        /// comes from.
        /// </summary>
        public static class DocumentSQL
        {
            public const int DELETE_CHECK_VERSION = 30017;
            public const int DELETE_DOC_MASTER_VERSION = 2;
            public const int GET_F_NAME_FROM_DOC_MASTER = 3;
            public const int UPDATE_DELETED_VERSION_IN_DOC_MASTER = 4;
            public const int UPDATE_DOC_MASTER_WITH_CIN = 5;
        }
        public static class GlobalDefintionSQL
        {
            public const int GET_DEFAULT_REV_SERIES = 1;
            public const int GET_DOC_GENEALOGY_REV_SERIES = 2;
            public const int GET_REV_SERIES_DTL = 3;
        }
        public static class ProjectSQL
        {
            public const int GET_PROJECT_DOC_REV_SERIES = 30018;
        }
    }
}
