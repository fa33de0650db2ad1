namespace Wrench_Utilities
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.37.cs.
    /// </summary>
    public static class LOVData
    {
        public static class DefPrimaryRelOnEntityMandtType
        {
            public const string Code = "CODE";
            public const string Id = "Id"; // REVIEW
        }
        public static class EmailDefaultToAccountCategory
        {
            public const string Code = "CODE";
            public const string Id = "Id"; // REVIEW
        }
        public static class EmailDefaultToLean
        {
            public const string Code = "CODE";
            public const string Id = "Id"; // REVIEW
        }
        public static class EmailHeaderColor
        {
            public const string Code = "CODE";
            public const string Id = "Id"; // REVIEW
        }
        public static class EmailHeaderText
        {
            public const string Code = "CODE";
            public const string Id = "Id"; // REVIEW
        }
        public static class EmailPrimAccLogic
        {
            public const string Code = "CODE";
            public const string Id = "Id"; // REVIEW
        }
        public static class EmailPrimaryPlacement
        {
            public const string Code = "CODE";
            public const string Id = "Id"; // REVIEW
        }
        public static class EmailSecndryAccLogic
        {
            public const string Code = "CODE";
            public const string Id = "Id"; // REVIEW
        }
        public static class EmailSecondaryPlacementMandate
        {
            public const string Code = "CODE";
            public const string Id = "Id"; // REVIEW
        }
        public static class FromYesterday
        {
            public const string Code = "CODE";
            public const string Id = "Id"; // REVIEW
        }
        public static class FundingDate
        {
            public const string Code = "CODE";
            public const string Id = "Id"; // REVIEW
        }
        public static class HideFrmPrimaryPlacementMndateVariousEmails
        {
            public const string Code = "CODE";
            public const string Id = "Id"; // REVIEW
        }
    }
}
