namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Table and column names of the bulk-operation process log data set (CUtility.GetSchemaBulkOperation / UpdateBulkOperation).</summary>
        public static class PROCESS_LOG
        {
            public const string INPUT_MAIN = "INPUT_MAIN";
            public const string PROCESS_ID = "PROCESS_ID";
            public const string BULK_OPERATION_ID = "BULK_OPERATION_ID";
            public const string TOTAL_COUNT = "TOTAL_COUNT";
            public const string PROCESS_COUNT = "PROCESS_COUNT";
            public const string PROCESS_STATUS = "PROCESS_STATUS";
        }
    }
}
