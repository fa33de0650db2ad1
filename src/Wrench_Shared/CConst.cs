/*
 * Integer defaults, status values, table and column names, and fixed texts such as the commit and
 * rollback error messages. Min_id_err is tied to CEnumerator.ReturnCode.Failure by a cast, so it
 * changes with that member, while Default_Value_Int is its own literal, -1.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMail.NotifyChangeRequest.cs, CWorkBreakdownStructure.TaskScheduleAndStartWorkflow.cs.
    /// </summary>
    public static class CConst
    {
        public const int Default_Value_Int = -1;
        public const int Min_id_err = (int)CEnumerator.ReturnCode.Failure;
        public const string OP_INPUT_MAIL_RECIPIENTS_EXTERNAL = "OP_INPUT_MAIL_RECIPIENTS_EXTERNAL";
        public const string OP_INPUT_MAIL_RECIPIENTS_INTERNAL = "OP_INPUT_MAIL_RECIPIENTS_INTERNAL";
        /// <summary>
        /// The value carries the OP_ prefix, so it is a different name from strInputMain's
        /// "INPUT_MAIN".
        /// </summary>
        public const string OP_INPUT_MAIN = "OP_INPUT_MAIN";
        public const string RUN_STATUS_NEW = "RUN_STATUS_NEW";
        public const string TASK_ID = "TASK_ID";
        public const int TASK_PLAN_STATUS_OK = 1;
        public const string strCommitError = "Commit failed.";
        public const string strInputMain = "INPUT_MAIN";
        public const string strMethodName = "Method Name : ";
        public const string strProcessDetails = "PROCESS_DETAILS";
        public const string strRollbackError = "Rollback failed.";
        public const string strTabSpace = "\t";
        public const string strTaskRevNo = "TASK_REV_NO";
    }
}
