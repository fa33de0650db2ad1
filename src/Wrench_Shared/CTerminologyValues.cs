namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkflow.ValidateDataSend.cs.
    /// </summary>
    public static class CTerminologyValues
    {
        public enum TerminologyKeys
        {
            COPY_TABLE_INPUT_DATA_IS_NULL = 15,
            INVALID_DATA_TABLE_COLLECTION = 9,
            INVALID_FLOW = 3,
            INVALID_FLOW_FOR_STAGE_OWNER = 4,
        }
    }
}
