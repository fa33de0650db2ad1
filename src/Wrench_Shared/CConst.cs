namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMail.40.cs, CWorkBreakdownStructure.57.cs.
    /// </summary>
    public static class CConst
    {
        public const string Default_Value_Int = "Default_Value_Int"; // REVIEW
        public const string Min_id_err = "Min_id_err"; // REVIEW
        public const string OP_INPUT_MAIL_RECIPIENTS_EXTERNAL = "OP_INPUT_MAIL_RECIPIENTS_EXTERNAL";
        public const string OP_INPUT_MAIL_RECIPIENTS_INTERNAL = "OP_INPUT_MAIL_RECIPIENTS_INTERNAL";
        public const string OP_INPUT_MAIN = "OP_INPUT_MAIN";
        public const string RUN_STATUS_NEW = "RUN_STATUS_NEW";
        public const string TASK_ID = "TASK_ID";
        public const string TASK_PLAN_STATUS_OK = "TASK_PLAN_STATUS_OK";
        public const string strCommitError = "strCommitError"; // REVIEW
        public const string strInputMain = "strInputMain"; // REVIEW
        public const string strMethodName = "strMethodName"; // REVIEW
        public const string strProcessDetails = "strProcessDetails"; // REVIEW
        public const string strRollbackError = "strRollbackError"; // REVIEW
        public const string strTabSpace = "strTabSpace"; // REVIEW
        public const string strTaskRevNo = "strTaskRevNo"; // REVIEW
    }
}
