namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.98.cs.
    /// </summary>
    public static class CProjectsConstant
    {
        public const int DistributionTypeCodeDoesntExists = 1; // REVIEW
        public const int DuplicateEntry = 2; // REVIEW
        public const int DuplicateExternalEntry = 3; // REVIEW
        public const int DuplicateGroupEntry = 4; // REVIEW
        public const int ProjectInputDataset = 5; // REVIEW
        public const int ResourceDoesnotExist = 6; // REVIEW
        public const int SystemError = 7; // REVIEW
        public const int TransTypeDml = 8; // REVIEW
    }
}
