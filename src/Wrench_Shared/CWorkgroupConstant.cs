/*
 * Six int constants for distribution-list and group-code validation, numbered 1 to 6 in
 * alphabetical order. They overlap CProjectsConstant's 1 to 8, so DistributionListDml and
 * DistributionTypeCodeDoesntExists are both 1, and as plain ints nothing keeps them apart.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ValidateAddOrderTransTypeDistributionList.cs.
    /// </summary>
    public static class CWorkgroupConstant
    {
        public const int DistributionListDml = 1;
        public const int DistributionListWithZeroTable = 2;
        public const int DistributionlistnameDoesnotExist = 3;
        public const int GroupCodeDml = 4;
        public const int GroupCodeDoesntExists = 5;
        public const int UserNameDoesntMatch = 6;
    }
}
