namespace Wrench_Utilities
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.37.cs.
    /// </summary>
    public static class PersonalFolderPropertyCodes
    {
        public const int LeanMandateStartDateOrOtherPlacementStartDateInNDays = 1;
        public const int Status = 2;
    }
}
