namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.IsExternalAgencyTransmittalAvailable.cs.
    /// </summary>
    public static class ROUTING_ErrorMsg
    {
        public const int RUN_DETAILS_NOT_FOUND = 1;
        public const int STAGE_DETAILS_NOT_FOUND = 2;
    }
}
