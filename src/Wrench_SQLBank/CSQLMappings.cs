/*
 * Two enums nested in a static class, so callers write CSQLMappings.DOCUMENT.X or
 * CSQLMappings.FILE.X.
 */
namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CDocument.DeleteFile.cs.
    /// </summary>
    public static class CSQLMappings
    {
        public enum DOCUMENT
        {
            DELETE_DOCUMENT_INDEX = 1,
            DELETE_DOCUMENT_INTERNAL_REVISION = 2,
            DELETE_DOCUMENT_VERSION = 3,
            GET_DOCUMENT_DELETE = 4,
            GET_DOCUMENT_DELETE_WITH_REVISIONS = 5,
            INSERT_FILE_MOVED_TO_RECYCLE_BIN = 6,
        }
        /// <summary>
        /// FILE reuses 1 to 3 from DOCUMENT, so an int cast from either enum cannot show which list
        /// it came from.
        /// </summary>
        public enum FILE
        {
            CHECK_FOR_UPLOAD_LIMIT_EXCEEDED = 1,
            GET_FILE_INFO = 2,
            UPDATE_FILE_INDEX = 3,
        }
    }
}
