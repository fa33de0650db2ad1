/*
 * Groups string constants under four nested static classes, and each constant's value equals its
 * own name.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ReleaseProject.cs.
    /// </summary>
    public static class Schema
    {
        public static class CMasOrder
        {
            public const string PROJECT_ENQUIRY = "PROJECT_ENQUIRY";
        }
        public static class SVC_ORDER_LINE_ITEMS
        {
            public const string ORDER_ID = "ORDER_ID";
        }
        public static class SVC_ORDER_MASTER
        {
            /// <summary>
            /// GENO_KEY and INT_REV_NO share their texts with GenoDP.GENO_KEY and
            /// RevisionProject.INT_REV_NO, but they are independent constants.
            /// </summary>
            public const string GENO_KEY = "GENO_KEY";
            public const string INT_REV_NO = "INT_REV_NO";
            public const string ORDER_NO = "ORDER_NO";
            public const string ORDER_STATUS = "ORDER_STATUS";
            public const string RELEASED_BY = "RELEASED_BY";
            public const string RELEASED_ON = "RELEASED_ON";
        }
        public static class SVC_ORDER_REOPEN
        {
            public const string REOPEN_REASON = "REOPEN_REASON";
        }
    }
}
