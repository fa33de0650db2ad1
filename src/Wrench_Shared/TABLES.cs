/*
 * Table names as string constants, each constant's text the same as its own name, so the text can
 * go wherever a table name is expected.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.ValidateCreateCR.cs.
    /// </summary>
    public static class TABLES
    {
        public const string CAUSE_CODE_MSTR = "CAUSE_CODE_MSTR";
        public const string CR_CATEGORY_MSTR = "CR_CATEGORY_MSTR";
        public const string CR_MST = "CR_MST";
        public const string DOC_INFO = "DOC_INFO";
        /// <summary>
        /// The same text as Structures.Genealogy, but a separate constant: changing one leaves the
        /// other as it is.
        /// </summary>
        public const string GENEALOGY = "GENEALOGY";
        public const string LIFECYCLE_STATUS_MASTER = "LIFECYCLE_STATUS_MASTER";
        public const string ORDER_LCS = "ORDER_LCS";
        public const string ORDER_MASTER = "ORDER_MASTER";
        public const string REV_SERIES_DTL_MSTR = "REV_SERIES_DTL_MSTR";
    }
}
