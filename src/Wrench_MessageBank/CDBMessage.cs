namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CDocument.DeleteFile.cs.
    /// </summary>
    public static class CDBMessage
    {
        public enum FILE
        {
            INVALID_FILE_ID = 1,
        }
        public enum RADAR
        {
            DELETE_FILE_STATUS_ERROR = 1,
        }
    }
}
