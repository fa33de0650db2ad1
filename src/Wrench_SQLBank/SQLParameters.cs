/*
 * Column, parameter and table names as string constants, grouped in nested classes named after
 * tables. Each value equals its member name, except TABLE, whose value is its enclosing class
 * name.
 */
namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CCost-Commitment.cs, CMail.cs, CTimeSheet.Approve.cs and others.
    /// </summary>
    public static class SQLParameters
    {
        /// <summary>
        /// IDOC_ID holds the same string here, in TASK_CONTINUOUS_MATERIAL_MST and in
        /// TRANS_DOC_DET. Renaming it in one class alone would make the three disagree.
        /// </summary>
        public static class IDOC_MST
        {
            public const string DOC_NO = "DOC_NO";
            public const string DOC_STATUS = "DOC_STATUS";
            public const string IDOC_ID = "IDOC_ID";
            public const string IS_CHECKEDOUT = "IS_CHECKEDOUT";
            public const string ORDER_ID = "ORDER_ID";
            public const string QUEUE_COUNT = "QUEUE_COUNT";
        }
        public static class TASKQUEUE_TRN
        {
            public const string OBJECT_ID = "OBJECT_ID";
            public const string OBJECT_TYPE = "OBJECT_TYPE";
        }
        public static class TASK_CONTINUOUS_MATERIAL_MST
        {
            public const string IDOC_ID = "IDOC_ID";
        }
        public static class TRANSMITTAL_MST
        {
            public const string PROJECT_ID = "PROJECT_ID";
            public const string TABLE = "TRANSMITTAL_MST";
        }
        public static class TRANS_DOC_DET
        {
            public const string IDOC_ID = "IDOC_ID";
            public const string TABLE = "TRANS_DOC_DET";
            public const string TRANS_ID = "TRANS_ID";
        }
        public static class USER_MST
        {
            public const string WF_TEAM_ID = "WF_TEAM_ID";
        }
        public static class WF_DEFINITION
        {
            public const string STAGE_TYPE = "STAGE_TYPE";
        }
    }
}
