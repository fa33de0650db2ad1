/*
 * Each nested class pairs a Code string with an Id number. Both are consts, so callers compile the
 * values in. The classes are in alphabetical order, and their Ids count up from 1 in that same
 * order, one per class, with none repeated.
 */
namespace Wrench_Utilities
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.37.cs.
    /// </summary>
    public static class LOVData
    {
        /// <summary>
        /// Code is the class name in upper case with underscores between the words, e.g.
        /// DefPrimaryRelOnEntityMandtType gives DEF_PRIMARY_REL_ON_ENTITY_MANDT_TYPE. Code and Id
        /// are set separately, so changing one leaves the other as it was.
        /// </summary>
        public static class DefPrimaryRelOnEntityMandtType
        {
            public const string Code = "DEF_PRIMARY_REL_ON_ENTITY_MANDT_TYPE";
            public const int Id = 1;
        }
        public static class EmailDefaultToAccountCategory
        {
            public const string Code = "EMAIL_DEFAULT_TO_ACCOUNT_CATEGORY";
            public const int Id = 2;
        }
        public static class EmailDefaultToLean
        {
            public const string Code = "EMAIL_DEFAULT_TO_LEAN";
            public const int Id = 3;
        }
        public static class EmailHeaderColor
        {
            public const string Code = "EMAIL_HEADER_COLOR";
            public const int Id = 4;
        }
        public static class EmailHeaderText
        {
            public const string Code = "EMAIL_HEADER_TEXT";
            public const int Id = 5;
        }
        public static class EmailPrimAccLogic
        {
            public const string Code = "EMAIL_PRIM_ACC_LOGIC";
            public const int Id = 6;
        }
        public static class EmailPrimaryPlacement
        {
            public const string Code = "EMAIL_PRIMARY_PLACEMENT";
            public const int Id = 7;
        }
        public static class EmailSecndryAccLogic
        {
            public const string Code = "EMAIL_SECNDRY_ACC_LOGIC";
            public const int Id = 8;
        }
        public static class EmailSecondaryPlacementMandate
        {
            public const string Code = "EMAIL_SECONDARY_PLACEMENT_MANDATE";
            public const int Id = 9;
        }
        public static class FromYesterday
        {
            public const string Code = "FROM_YESTERDAY";
            public const int Id = 10;
        }
        public static class FundingDate
        {
            public const string Code = "FUNDING_DATE";
            public const int Id = 11;
        }
        /// <summary>
        /// Id 12 is the highest; the next class in this series would take 13 to keep the Ids
        /// unique.
        /// </summary>
        public static class HideFrmPrimaryPlacementMndateVariousEmails
        {
            public const string Code = "HIDE_FRM_PRIMARY_PLACEMENT_MNDATE_VARIOUS_EMAILS";
            public const int Id = 12;
        }
    }
}
