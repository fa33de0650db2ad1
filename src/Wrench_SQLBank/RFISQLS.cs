namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.AutoRouteOnWorkflowStart.cs.
    /// </summary>
    public enum RFISQLS
    {
        GET_RFI_SERVICE_INFO = 1,
    }
}
