namespace Wrench_Utilities
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.37.cs.
    /// </summary>
    public static class PersonalFolderPropertyCodes
    {
        public const string LeanMandateStartDateOrOtherPlacementStartDateInNDays = "LeanMandateStartDateOrOtherPlacementStartDateInNDays"; // REVIEW
        public const string Status = "STATUS";
    }
}
