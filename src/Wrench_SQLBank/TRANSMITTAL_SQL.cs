namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.IsExternalAgencyTransmittalAvailable.cs.
    /// </summary>
    public static class TRANSMITTAL_SQL
    {
        public const int GET_TRANSMITTAL_STATUS_AVAILABILITY_IN_STAGE = 1;
    }
}
