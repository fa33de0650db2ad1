namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.AutoRouteOnWorkflowStart.cs.
    /// </summary>
    public enum DMTSQLS
    {
        GET_BASIC_DOC_INFO = 1,
    }
}
