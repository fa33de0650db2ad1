/*
 * Workflow message numbers as int constants, each name with its own number from 0 to 12; being
 * const, a value is copied into each caller when it compiles, so a changed number reaches a caller
 * only once that caller is rebuilt.
 */
namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.ProcessActivateDeActivateStage.cs, CWorkflow.IsWFDocumentFileUploaded.cs.
    /// </summary>
    public static class WorkflowMessages
    {
        public const int AUTO_ROUTE_NOT_EXIST = 1;
        /// <summary>
        /// The only zero here; the rest start at 1.
        /// </summary>
        public const int DOC_DETAILS_CNT_NOT_BE_ZERO = 0;
        public const int Error_ActivatingStageInstance = 2;
        public const int Error_GettingTeamID = 3;
        public const int Error_InvalidInput = 4;
        public const int Error_StageBeforeSelectedStageIsNotActivatedYet = 5;
        public const int Error_StageNotActivatedForResource = 6;
        public const int LATEST_ROUTE_DETAILS_NOT_FOUND = 7;
        public const int NewInstanceCreatedFailedToActivateStage = 8;
        public const int PROCESS_ROUTE = 9;
        public const int RUN_ID_AND_ROUTING_ID_MISSING = 10;
        public const int Warning_ErrorActivatingStage = 11;
        public const int Warning_StageNotActivatedForResource = 12;
    }
}
