namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CUtility.38.cs.
    /// </summary>
    public static class UIViews
    {
        public const string CUST_UI_VIEW_ID = "CUST_UI_VIEW_ID";
        public const string CUST_UI_VIEW_LINK_ID = "CUST_UI_VIEW_LINK_ID";
        public const string CUST_UI_VIEW_NAME = "CUST_UI_VIEW_NAME";
        public const string OBJECT_TYPE = "OBJECT_TYPE";
        public const string SYSTEM_VIEW = "SYSTEM_VIEW";
    }
}
