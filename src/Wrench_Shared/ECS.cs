/*
 * Holds eleven distinct int constants, 1 through 11, in one static class.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.FlushCRWorkflow.cs.
    /// </summary>
    public static class ECS
    {
        public const int CANNOT_SEND_EDIT_DELETE_CR_FOR_REVIEW = 1;
        public const int CANNOT_SUBMIT_OTHERS_CR = 2;
        public const int CheckedOutObjectsExists = 3;
        public const int Fatal = 4;
        public const int INP_PARAM_NULL = 5;
        public const int INVALID_NEXT_STATUS = 6;
        public const int INVALID_WORKFLOW = 7;
        public const int InvalidCRStatus = 8;
        /// <summary>
        /// ECS.InvalidRequest is 9 while ECF.InvalidRequest is 1, so the two are not
        /// interchangeable despite sharing a name.
        /// </summary>
        public const int InvalidRequest = 9;
        public const int NO_CR_OBJECT = 10;
        public const int OBJ_ASSOC_WITH_CR = 11;
    }
}
