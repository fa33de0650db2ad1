namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CChecklist.15.cs.
    /// </summary>
    public static class WrenchMessage
    {
        public enum MessagesID
        {
            EMPTY_INPUT = 1,
            EXCEPTION = 2,
            NO_RECORDS_MODIFY = 3,
        }
    }
}
