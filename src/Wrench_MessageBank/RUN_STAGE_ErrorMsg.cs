namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.IsExternalAgencyTransmittalAvailable.cs.
    /// </summary>
    public static class RUN_STAGE_ErrorMsg
    {
        public const int INVALID_WORKFLOW_RUN_STAGE_DETAILS = 1;
        public const int MODULE_WORKFLOW_INVALID_STAGE_DETAILS = 2;
        public const int MODULE_WORKFLOW_STAGE_INFO_NOT_FOUND = 3;
    }
}
