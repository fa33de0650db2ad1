/*
 * Gives ten field names as string constants whose values equal their own names, so callers can
 * write FMFields.WF_ID in place of the literal text.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkflow.ValidateAssign.cs.
    /// </summary>
    public static class FMFields
    {
        public const string APPROVAL_OF_STAGE = "APPROVAL_OF_STAGE";
        public const string BYPASS_FIRST_STAGE_ON_START = "BYPASS_FIRST_STAGE_ON_START";
        /// <summary>
        /// The same "GENO_KEY" text is also held by GenoDP.GENO_KEY and
        /// Schema.SVC_ORDER_MASTER.GENO_KEY; these are separate constants, so changing one leaves
        /// the others unchanged.
        /// </summary>
        public const string GENO_KEY = "GENO_KEY";
        public const string IDOC_ID = "IDOC_ID";
        public const string OBJECT_ID = "OBJECT_ID";
        public const string OBJECT_TYPE = "OBJECT_TYPE";
        public const string SKIP_START_WORKFLOW_SECURITY = "SKIP_START_WORKFLOW_SECURITY";
        public const string STAGE_ID = "STAGE_ID";
        public const string WF_ID = "WF_ID";
        public const string WF_TEAM_ID = "WF_TEAM_ID";
    }
}
