namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkflow.51.cs.
    /// </summary>
    public enum CWorkflowConstants
    {
        TS_WORKFLOW_PROPERTIES_NOT_FOUND = 1,
    }
}
