namespace PelvaNix
{
    public partial class CWorkBreakdownStructure
    {
        #region Numbers and codes

        /// <summary>Message numbers of the task action and resource pieces (Modules.Workbreakdownstructure).</summary>
        public enum MessageBank
        {
            GetCWBTasksFalied = 1,
            NoDataFound = 2,
            Exception = 3,
            InvalidOperation = 4,
            WBSNamesFetchFailed = 5,
            AddTaskResourceMismatch = 6,
            Mismatch = 7,
            AddTaskResourceMismatchMergeResource = 8,
        }

        /// <summary>Query numbers of the task action and resource pieces (Modules.Workbreakdownstructure).</summary>
        public enum SQLValue
        {
            FetchProgInfo = 30207,
            ViewActionRuleForTask = 30208,
            FetchRulesForTask = 3,
            UpdateTaskWithAction = 4,
            ResourceNames = 5,
            Resources = 6,
        }

        /// <summary>Sources given to the messages of the notification pieces.</summary>
        private const string ARGUMENT_ERROR_001 = "ARGUMENT_ERROR_001";
        private const string ARGUMENT_ERROR_002 = "ARGUMENT_ERROR_002";
        private const string ARGUMENT_ERROR_004 = "ARGUMENT_ERROR_004";
        private const string METHOD_FAILED = "METHOD_FAILED";

        #endregion
    }
}
