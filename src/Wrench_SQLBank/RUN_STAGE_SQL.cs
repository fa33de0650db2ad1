/*
 * Four stage and workflow query numbers, 1 to 4, as int constants; being const, each value is
 * compiled into its callers.
 */
namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.IsExternalAgencyTransmittalAvailable.cs.
    /// </summary>
    public static class RUN_STAGE_SQL
    {
        public const int GET_STAGE_PROPERTY_FOR_RUNID = 1;
        public const int GET_STAGE_PROPERTY_FOR_TEAM = 2;
        public const int GET_WORKFLOW_OPEN_PENDINGBY_BYRUNID = 3;
        public const int GET_WORKFLOW_OPEN_PROGRESS_RECIPIENTS = 4;
    }
}
