/*
 * Holds eight integer codes numbered 1 to 8 in the alphabetical order of their names, each value
 * distinct, so a new code needs 9 or higher to stay distinct.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.ObsoleteRevision.cs.
    /// </summary>
    public static class CError
    {
        public const int DB_OPERATION_FAILED = 1;
        public const int DETACH_DOCUMENT_SUCCESSFULL = 2;
        public const int DOCUMENT_ID_NOT_GENERATED = 3;
        public const int GENERIC_EXCEPTION = 4;
        public const int GET_NATIVE_SERVER_ID_FAILED = 5;
        public const int INPUT_NULL = 6;
        public const int REVISION_DETAILS_CANNOT_BE_FETCHED = 7;
        public const int UPDATE_NO_ROWS_AFFECTED = 8;
    }
}
