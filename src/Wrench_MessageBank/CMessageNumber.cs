namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CSubmittal.10.cs.
    /// </summary>
    public static class CMessageNumber
    {
        public const int DETACH_SUBMITTAL_FILES_FROM_DRAFT_STATUS_CANNOT_EDIT = 1; // REVIEW
        public const int DETACH_SUBMITTAL_FILES_STATUS_NOT_EDITABLE = 2; // REVIEW
        public const int INTERNAL_LOGIC_FAILURE = 3; // REVIEW
        public const int INT_ERROR = 4; // REVIEW
        public const int INVALID_INPUT = 5; // REVIEW
        public const int REG_SUBMITTAL_FILES_FILE_ID_MISSING = 6; // REVIEW
        public const int REG_SUBMITTAL_FILES_GIVEN_FILE_REPLACED_BEFOR = 7; // REVIEW
        public const int REG_SUBMITTAL_FILES_INVALID_SUBM_FILE_TYPE = 8; // REVIEW
        public const int REG_SUBMITTAL_FILES_SUBMITTAL_STATUS_NOT_DRAFT = 9; // REVIEW
        public const int SUBMITTAL_FILE_SELECTION_OWNED_BY_OTHERS = 10; // REVIEW
        public const int SUBMITTAL_INVALID_DOC_TYPE_TO_UPDATE = 11; // REVIEW
        public const int SUBMITTAL_IN_DRAFT_STATUS_AND_PROCESS_CANNOT_EDIT = 12; // REVIEW
        public const int SUBMITTAL_STATUS_SUBMITTED_AND_CANNOT_EDIT = 13; // REVIEW
    }
}
