/*
 * Eighteen untyped int message numbers, 1 to 18, numbered in alphabetical order of their names; as
 * consts, each is compiled into its callers.
 */
namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CNumberGenerator.IsValidQuery.cs.
    /// </summary>
    public static class NEUTRINO_MESSAGES
    {
        public const int DUPLICATE_DISPLAY_ORDER = 1;
        public const int DUPLICATE_TEMPLATE_CODE = 2;
        public const int EXTRA_BLOCK_LINKS = 3;
        public const int INVALID_AUTOGENERATE_ENDNO = 4;
        public const int INVALID_AUTOGENERATE_NEXTNO = 5;
        public const int INVALID_AUTOGENERATE_STARTNO = 6;
        public const int INVALID_BLOCK_LINK = 7;
        public const int INVALID_INPUT_MODULE = 8;
        public const int INVALID_INPUT_SET = 9;
        public const int INVALID_MAPPING_FIELD = 10;
        public const int INVALID_START_NO = 11;
        public const int INVALID_TEMPLATE_BLOCK = 12;
        public const int INVALID_WRENCH_QUERY = 13;
        public const int MANUAL_FIELD_DATATYPE_MISMATCH = 14;
        public const int NEXTNO_GREATER_THAN_END_NO = 15;
        public const int START_NO_GREATER_THAN_NEXT_NO = 16;
        /// <summary>
        /// Putting a new name at its alphabetical place would renumber every constant after it,
        /// which changes the number each rebuilt caller sends.
        /// </summary>
        public const int UNHANDLED_EXCEPTION = 17;
        public const int UNMATCHED_WRENCH_QUERY_ANGULAR_BRACKETS = 18;
    }
}
