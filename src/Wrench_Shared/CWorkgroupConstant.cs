namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.98.cs.
    /// </summary>
    public static class CWorkgroupConstant
    {
        public const int DistributionListDml = 1; // REVIEW
        public const int DistributionListWithZeroTable = 2; // REVIEW
        public const int DistributionlistnameDoesnotExist = 3; // REVIEW
        public const int GroupCodeDml = 4; // REVIEW
        public const int GroupCodeDoesntExists = 5; // REVIEW
        public const int UserNameDoesntMatch = 6; // REVIEW
    }
}
