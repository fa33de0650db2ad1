namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.37.cs.
    /// </summary>
    public static class CEnumeratorBase
    {
        public static class DocumentSQL
        {
            public const string DELETE_CHECK_VERSION = "DELETE_CHECK_VERSION";
            public const string DELETE_DOC_MASTER_VERSION = "DELETE_DOC_MASTER_VERSION";
            public const string GET_F_NAME_FROM_DOC_MASTER = "GET_F_NAME_FROM_DOC_MASTER";
            public const string UPDATE_DELETED_VERSION_IN_DOC_MASTER = "UPDATE_DELETED_VERSION_IN_DOC_MASTER";
            public const string UPDATE_DOC_MASTER_WITH_CIN = "UPDATE_DOC_MASTER_WITH_CIN";
        }
        public static class GlobalDefintionSQL
        {
            public const string GET_DEFAULT_REV_SERIES = "GET_DEFAULT_REV_SERIES";
            public const string GET_DOC_GENEALOGY_REV_SERIES = "GET_DOC_GENEALOGY_REV_SERIES";
            public const string GET_REV_SERIES_DTL = "GET_REV_SERIES_DTL";
        }
        public static class ProjectSQL
        {
            public const string GET_PROJECT_DOC_REV_SERIES = "GET_PROJECT_DOC_REV_SERIES";
        }
    }
}
