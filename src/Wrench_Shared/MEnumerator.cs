namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.40.cs.
    /// </summary>
    public static class MEnumerator
    {
        public static class Document
        {
            public enum MsgNumbers
            {
                CHECK_REVISION_DUPLICATE_FAILED = 1,
                COR_NOT_SUPPORTED = 2,
                DATE_FROM_YEAR_MONTH_PERIOD_TYPE = 3,
                DOCUMENT_ALREADY_EXISTS = 4,
                DOC_ASSIGNED_TO_OTHER_PROJECT = 5,
                FILE_DOES_NOT_EXISTS = 6,
                INVALID_DOC_TYPE_ASSIGNED = 7,
                INVALID_GENO_KEY = 8,
                INVALID_INT_STATUS = 9,
                OLD_VERSION_NEWVERIONEXISTS = 10,
                PARAMETERS_NOT_CORRECT = 11,
                PROJECT_ACCESS_DENIED = 12,
                REQUIRED_PROHIBIT_FIELDS_MISSING = 13,
                RESTRICT_FILE_ADDITION = 14,
                RESTRICT_FILE_ADDITION_HIGHER = 15,
                RESTRICT_FILE_ADDITION_SKIPPED = 16,
                REVISION_NUMBERING_SERIES_NOT_FOUND = 17,
                TEMPLATE_DOES_NOT_EXISTS = 18,
            }
        }
    }
}
