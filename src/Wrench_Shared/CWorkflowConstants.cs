namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkflow.ValidateAutoSend.cs.
    /// </summary>
    public enum CWorkflowConstants
    {
        TS_WORKFLOW_PROPERTIES_NOT_FOUND = 1,
    }
}
