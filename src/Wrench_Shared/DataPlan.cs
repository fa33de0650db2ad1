namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ReleaseProject.cs.
    /// </summary>
    public static class DataPlan
    {
        public static class SVC_DP_LEVEL_PROJECT
        {
            public const string IS_LINE_ITEM_MANDATORY = "IS_LINE_ITEM_MANDATORY";
        }
    }
}
