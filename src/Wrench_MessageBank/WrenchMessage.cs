namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CChecklist.ManageManualCheckpointAssignment.cs.
    /// </summary>
    public static class WrenchMessage
    {
        public enum MessagesID
        {
            // Utility message 1 wraps an exception's text and 2 refuses a missing input, as the first commit's Utility callers read them.
            EXCEPTION = 1,
            EMPTY_INPUT = 2,
            NO_RECORDS_MODIFY = 3,
        }
    }
}
