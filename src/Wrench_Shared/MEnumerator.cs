namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.ValidateAddDocument.cs: message numbers of module WRENCH_BUSINESS_LOGIC, from 101 up so that
    /// they stay apart from the common messages 1 (exception) and 2 (invalid parameter) the same file reads there.
    /// </summary>
    public static class MEnumerator
    {
        public static class Document
        {
            public enum MsgNumbers
            {
                CHECK_REVISION_DUPLICATE_FAILED = 101,
                COR_NOT_SUPPORTED = 102,
                DATE_FROM_YEAR_MONTH_PERIOD_TYPE = 103,
                DOCUMENT_ALREADY_EXISTS = 104,
                DOC_ASSIGNED_TO_OTHER_PROJECT = 105,
                FILE_DOES_NOT_EXISTS = 106,
                INVALID_DOC_TYPE_ASSIGNED = 107,
                INVALID_GENO_KEY = 108,
                INVALID_INT_STATUS = 109,
                OLD_VERSION_NEWVERIONEXISTS = 110,
                PARAMETERS_NOT_CORRECT = 111,
                PROJECT_ACCESS_DENIED = 112,
                REQUIRED_PROHIBIT_FIELDS_MISSING = 113,
                RESTRICT_FILE_ADDITION = 114,
                RESTRICT_FILE_ADDITION_HIGHER = 115,
                RESTRICT_FILE_ADDITION_SKIPPED = 116,
                REVISION_NUMBERING_SERIES_NOT_FOUND = 117,
                TEMPLATE_DOES_NOT_EXISTS = 118,
            }
        }
    }
}
