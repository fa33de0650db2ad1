namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.IsExternalAgencyTransmittalAvailable.cs.
    /// </summary>
    public static class WF_STAGE_ErrorMsg
    {
        public const int INVALID_REQUEST_SELECT_CORRECT_FROM_DROPDOWN = 1;
        public const int MODULE_WORKFLOW_STAGE_INFO_NOT_FOUND = 2;
    }
}
