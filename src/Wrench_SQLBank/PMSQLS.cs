namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.AutoRouteOnWorkflowStart.cs.
    /// </summary>
    public enum PMSQLS
    {
        GET_TASK_SERVICE_INFO = 1,
    }
}
