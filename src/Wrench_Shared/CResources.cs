namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkflow.32.cs.
    /// </summary>
    public static class CResources
    {
        public enum ApprovalType
        {
            Sequential = 1,
        }
    }
}
