/*
 * Holds string constants, grouped under Columns and Tables, and nothing else: no methods and no
 * state. Every text equals its constant's own name, so ALERT_INTERVAL is "ALERT_INTERVAL". Being
 * const, each text is compiled into every caller, so an edit here reaches a caller only after that
 * caller is rebuilt.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CUtility.GetProcessReturnValue.cs.
    /// </summary>
    public static class CObjects
    {
        /// <summary>
        /// The texts are upper case with underscores and must match their targets character for
        /// character. Renaming only the C# name leaves the text unchanged, so callers get the same
        /// value as before.
        /// </summary>
        public static class Columns
        {
            public const string ALERT_INTERVAL = "ALERT_INTERVAL";
            public const string ASSIGNED_DOC_CHECK_OUT_MODE = "ASSIGNED_DOC_CHECK_OUT_MODE";
            public const string ATTACH_TRANSMITTAL_REPORT = "ATTACH_TRANSMITTAL_REPORT";
            public const string AUTO_ARCHIVAL_DAYS = "AUTO_ARCHIVAL_DAYS";
            public const string AUTO_MAIL_DEL_DAYS = "AUTO_MAIL_DEL_DAYS";
            public const string AUTO_REFRESH_WS = "AUTO_REFRESH_WS";
            public const string DEFAULT_CHECK_OUT_PATH = "DEFAULT_CHECK_OUT_PATH";
            public const string DEFAULT_COPY_OUT_PATH = "DEFAULT_COPY_OUT_PATH";
            public const string DEFAULT_SERVER_ID = "DEFAULT_SERVER_ID";
            public const string EXISTING_PASSWORD = "EXISTING_PASSWORD";
            public const string EXISTING_STAMP_PASSWORD = "EXISTING_STAMP_PASSWORD";
            public const string EXT_MAIL_EXPIRY_DAYS = "EXT_MAIL_EXPIRY_DAYS";
            public const string EXT_MAIL_ID = "EXT_MAIL_ID";
            public const string EXT_MAIL_PWD = "EXT_MAIL_PWD";
            public const string IMAGE_FILE_ID = "IMAGE_FILE_ID";
            public const string LOCAL_FILE_DELETION = "LOCAL_FILE_DELETION";
            public const string LOGIN_NAME = "LOGIN_NAME";
            public const string MYDOC_DISPLAY_COUNT = "MYDOC_DISPLAY_COUNT";
            public const string NO_TIME_LOGS = "NO_TIME_LOGS";
            public const string ON_ADDING_DELETE_LOCAL_FILE = "ON_ADDING_DELETE_LOCAL_FILE";
            public const string PASSWORD = "PASSWORD";
            public const string PERSONALFOLDER_SETTINGS = "PERSONALFOLDER_SETTINGS";
            public const string PROCESS_ID = "PROCESS_ID";
            public const string PROMPT_TRACK_MAIL = "PROMPT_TRACK_MAIL";
            public const string STAMP_PASSWORD = "STAMP_PASSWORD";
            public const string STARTUP_MODULE = "STARTUP_MODULE";
            public const string TRACK_MAIL = "TRACK_MAIL";
            public const string WIND_ENABLED = "WIND_ENABLED";
            public const string XREF_GENO_KEY = "XREF_GENO_KEY";
            public const string XREF_SHT_SIZE = "XREF_SHT_SIZE";
        }
        /// <summary>
        /// INPUT_MAIN has the same text in CSchemaConfigTable.TABLE_NAME_INPUT_MAIN,
        /// CTable.Mail.Table.INPUT_MAIN and CTablenames.INPUT_MAIN. Each of these is its own
        /// constant, so changing this one leaves the others as they are.
        /// </summary>
        public static class Tables
        {
            public const string INPUT_MAIN = "INPUT_MAIN";
        }
    }
}
