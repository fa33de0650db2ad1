/*
 * Two nested classes keep column names apart from table names, and every value equals its field
 * name.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ManageCorrespondence.cs.
    /// </summary>
    public static class CData
    {
        /// <summary>
        /// Nine column names in alphabetical order. CORR_ID, GROUP_CORR_ID and PARENT_CORR_ID are
        /// three distinct columns, as are the three captions.
        /// </summary>
        public static class ColumnNames
        {
            public const string CORR_ID = "CORR_ID";
            public const string EXT_GROUP_CAPTION = "EXT_GROUP_CAPTION";
            public const string GROUP_CAPTION = "GROUP_CAPTION";
            public const string GROUP_CORR_ID = "GROUP_CORR_ID";
            public const string INT_REV_NO = "INT_REV_NO";
            public const string NEW_GROUP_CAPTION = "NEW_GROUP_CAPTION";
            public const string ORDER_ID = "ORDER_ID";
            public const string PARENT_CORR_ID = "PARENT_CORR_ID";
            public const string PROCESS_ID = "PROCESS_ID";
        }
        /// <summary>
        /// INPUT_MAIN here has the same text as CConstant.INPUT_MAIN, CConstants.TABLE_INPUT_MAIN,
        /// CConst.strInputMain and CCore.Input.Main.TableName, but each is its own constant.
        /// </summary>
        public static class Tables
        {
            public const string ATTACH_CORRESPONDENCE = "ATTACH_CORRESPONDENCE";
            public const string DETACH_CORRESPONDENCE = "DETACH_CORRESPONDENCE";
            public const string INPUT_MAIN = "INPUT_MAIN";
            public const string ORDER_CORRESPONDENCE = "ORDER_CORRESPONDENCE";
            public const string ORDER_MASTER = "ORDER_MASTER";
            public const string UPDATE_CORRESPONDENCE = "UPDATE_CORRESPONDENCE";
        }
    }
}
