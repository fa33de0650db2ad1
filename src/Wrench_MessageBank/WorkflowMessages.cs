namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.52.cs.
    /// </summary>
    public static class WorkflowMessages
    {
        public const int AUTO_ROUTE_NOT_EXIST = 1; // REVIEW
        public const string DOC_DETAILS_CNT_NOT_BE_ZERO = "DOC_DETAILS_CNT_NOT_BE_ZERO";
        public const int LATEST_ROUTE_DETAILS_NOT_FOUND = 2; // REVIEW
        public const int PROCESS_ROUTE = 3; // REVIEW
        public const int RUN_ID_AND_ROUTING_ID_MISSING = 4; // REVIEW
    }
}
