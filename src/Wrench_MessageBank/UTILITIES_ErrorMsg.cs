namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.IsExternalAgencyTransmittalAvailable.cs.
    /// </summary>
    public static class UTILITIES_ErrorMsg
    {
        public const int INVALID_RUN_DETAILS = 1;
    }
}
