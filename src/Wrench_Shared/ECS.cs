namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.7.cs.
    /// </summary>
    public static class ECS
    {
        public const int CANNOT_SEND_EDIT_DELETE_CR_FOR_REVIEW = 1; // REVIEW
        public const int CANNOT_SUBMIT_OTHERS_CR = 2; // REVIEW
        public const int CheckedOutObjectsExists = 3; // REVIEW
        public const int Fatal = 4; // REVIEW
        public const int INP_PARAM_NULL = 5; // REVIEW
        public const int INVALID_NEXT_STATUS = 6; // REVIEW
        public const int INVALID_WORKFLOW = 7; // REVIEW
        public const int InvalidCRStatus = 8; // REVIEW
        public const int InvalidRequest = 9; // REVIEW
        public const int NO_CR_OBJECT = 10; // REVIEW
        public const int OBJ_ASSOC_WITH_CR = 11; // REVIEW
    }
}
