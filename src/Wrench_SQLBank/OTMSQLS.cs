namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.AutoRouteOnWorkflowStart.cs.
    /// </summary>
    public enum OTMSQLS
    {
        GET_USER_NAME = 1,
    }
}
