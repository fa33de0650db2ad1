namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.47.cs.
    /// </summary>
    public enum RFISQLS
    {
        GET_RFI_SERVICE_INFO = 1,
    }
}
