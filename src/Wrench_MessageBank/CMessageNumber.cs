/*
 * Plain int message numbers 1 to 13, passed straight to the int overloads of
 * CMsgManager.GetMessage with the module whose bank holds them.
 */
namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CSubmittal.ValidateUpdateSubmittalFiles.cs.
    /// </summary>
    public static class CMessageNumber
    {
        public const int DETACH_SUBMITTAL_FILES_FROM_DRAFT_STATUS_CANNOT_EDIT = 1;
        public const int DETACH_SUBMITTAL_FILES_STATUS_NOT_EDITABLE = 2;
        /// <summary>
        /// INTERNAL_LOGIC_FAILURE and INT_ERROR are separate numbers, so each reads its own line of
        /// the bank.
        /// </summary>
        public const int INTERNAL_LOGIC_FAILURE = 3;
        public const int INT_ERROR = 4;
        public const int INVALID_INPUT = 5;
        public const int REG_SUBMITTAL_FILES_FILE_ID_MISSING = 6;
        public const int REG_SUBMITTAL_FILES_GIVEN_FILE_REPLACED_BEFOR = 7;
        public const int REG_SUBMITTAL_FILES_INVALID_SUBM_FILE_TYPE = 8;
        public const int REG_SUBMITTAL_FILES_SUBMITTAL_STATUS_NOT_DRAFT = 9;
        public const int SUBMITTAL_FILE_SELECTION_OWNED_BY_OTHERS = 10;
        public const int SUBMITTAL_INVALID_DOC_TYPE_TO_UPDATE = 11;
        public const int SUBMITTAL_IN_DRAFT_STATUS_AND_PROCESS_CANNOT_EDIT = 12;
        /// <summary>
        /// Numbers rise by one in name order. Two names given one number would read the same text,
        /// so 14 is the next free one.
        /// </summary>
        public const int SUBMITTAL_STATUS_SUBMITTED_AND_CANNOT_EDIT = 13;
    }
}
