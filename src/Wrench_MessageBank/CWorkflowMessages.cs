namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.cs.
    /// </summary>
    public static class CWorkflowMessages
    {
        public enum GetSchema
        {
            Exception = 1,
            InvalidOperation = 2,
        }
    }
}
