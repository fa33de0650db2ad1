namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.2.cs.
    /// </summary>
    public static class NEUTRINO_MESSAGES
    {
        public const int DUPLICATE_DISPLAY_ORDER = 1; // REVIEW
        public const int DUPLICATE_TEMPLATE_CODE = 2; // REVIEW
        public const int EXTRA_BLOCK_LINKS = 3; // REVIEW
        public const int INVALID_AUTOGENERATE_ENDNO = 4; // REVIEW
        public const int INVALID_AUTOGENERATE_NEXTNO = 5; // REVIEW
        public const int INVALID_AUTOGENERATE_STARTNO = 6; // REVIEW
        public const int INVALID_BLOCK_LINK = 7; // REVIEW
        public const int INVALID_INPUT_MODULE = 8; // REVIEW
        public const int INVALID_INPUT_SET = 9; // REVIEW
        public const int INVALID_MAPPING_FIELD = 10; // REVIEW
        public const int INVALID_START_NO = 11; // REVIEW
        public const int INVALID_TEMPLATE_BLOCK = 12; // REVIEW
        public const int INVALID_WRENCH_QUERY = 13; // REVIEW
        public const int MANUAL_FIELD_DATATYPE_MISMATCH = 14; // REVIEW
        public const int NEXTNO_GREATER_THAN_END_NO = 15; // REVIEW
        public const int START_NO_GREATER_THAN_NEXT_NO = 16; // REVIEW
        public const int UNHANDLED_EXCEPTION = 17; // REVIEW
        public const int UNMATCHED_WRENCH_QUERY_ANGULAR_BRACKETS = 18; // REVIEW
    }
}
