namespace Wrench_MessageBank
{
    /// <summary>
    /// Error texts that CWorkflow.ProcessActivateDeActivateStage.cs reads through using static.
    /// </summary>
    public static class ErrorCodes
    {
        public static class CResources
        {
            public enum ApprovalType
            {
                Sequential = 1,
            }
        }
    }
}
