/*
 * Five column-name texts of WF_TEAM_STAGE_DET for the unguided-workflow master, each equal to its
 * name. WF_TEAM_ID repeats the text of DBFields.WF_TEAM_ID as its own constant, so the two do not
 * follow each other's edits.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMasterUnGuidedWorkflow.cs.
    /// </summary>
    public static class DataColumns
    {
        public static class WF_TEAM_STAGE_DET
        {
            public const string LAST_EDITED_BY = "LAST_EDITED_BY";
            public const string LAST_EDITED_ON = "LAST_EDITED_ON";
            public const string STAGE_ID = "STAGE_ID";
            public const string STAGE_NAME = "STAGE_NAME";
            public const string WF_TEAM_ID = "WF_TEAM_ID";
        }
    }
}
