/*
 * Holds column names as string constants: CALENDARID and LOGINID at top level, and the nested ID
 * class for the rest.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.DeleteFile.cs, CUtility.GetCalendarDetails.cs.
    /// </summary>
    public static class CFields
    {
        /// <summary>
        /// Here the value differs from the name: CALENDARID reads "CALENDAR_ID" and LOGINID reads
        /// "LOGIN_ID", while inside ID each value matches its name.
        /// </summary>
        public const string CALENDARID = "CALENDAR_ID";
        public static class ID
        {
            public const string DELETED_BY = "DELETED_BY";
            public const string DELETED_ON = "DELETED_ON";
            public const string FILE_ID = "FILE_ID";
            public const string INT_REV_NO = "INT_REV_NO";
            public const string IS_DELETED = "IS_DELETED";
            public const string OBJECT_ID = "OBJECT_ID";
            public const string OBJECT_TYPE = "OBJECT_TYPE";
            public const string REMARKS = "REMARKS";
            public const string VERSION_NO = "VERSION_NO";
        }
        public const string LOGINID = "LOGIN_ID";
    }
}
