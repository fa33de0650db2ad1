/*
 * Holds field and column names as string constants whose values spell out the identifiers
 * themselves, so callers share one compiled spelling for each name instead of repeating the
 * literal text.
 */
namespace PelvaNix
{
    /// <summary>
    /// Names and numbers read by CDocument.ProcessReplicationRequests.cs, CUtility.CreateCustomUIView.cs.
    /// </summary>
    public static class FieldNames
    {
        /// <summary>
        /// Being const, each value is copied into the calling code when that code is compiled, so
        /// changing a string here reaches a caller only after the caller is rebuilt.
        /// </summary>
        public const string CHAR_ID = "CHAR_ID";
        public const string CREATED_BY = "CREATED_BY";
        public const string CREATED_ON = "CREATED_ON";
        public const string CUST_UI_VIEW_ID = "CUST_UI_VIEW_ID";
        public const string CUST_UI_VIEW_NAME = "CUST_UI_VIEW_NAME";
        public const string CUST_UI_VIEW_PROPERTY_DISPLAY_NAME = "CUST_UI_VIEW_PROPERTY_DISPLAY_NAME";
        public const string DISPLAY_ORDER = "DISPLAY_ORDER";
        public const string LOV_TYPE = "LOV_TYPE";
        public const string MANDATORY = "MANDATORY";
        public const string OBJECT_TYPE = "OBJECT_TYPE";
        public const string PROCESS_ID = "PROCESS_ID";
        public const string PROPERTY_GROUP_ID = "PROPERTY_GROUP_ID";
        public const string PROPERTY_ID = "PROPERTY_ID";
        public const string PROPERTY_NAME = "PROPERTY_NAME";
        public const string PROPERTY_TYPE = "PROPERTY_TYPE";
        public const string SERVER_TYPE = "SERVER_TYPE";
        public const string SOURCE_SERVER_ID = "SOURCE_SERVER_ID";
        public const string SYSTEM_VIEW = "SYSTEM_VIEW";
        public const string UI_ID = "UI_ID";
    }
}
