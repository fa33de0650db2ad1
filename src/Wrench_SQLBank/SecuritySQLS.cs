namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.AutoRouteOnWorkflowStart.cs.
    /// </summary>
    public enum SecuritySQLS
    {
        GET_TASK_USER_DETAILS = 1,
        GET_USER_DETAILS_USING_WF = 2,
    }
}
