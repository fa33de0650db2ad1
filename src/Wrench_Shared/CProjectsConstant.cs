/*
 * Eight int constants for distribution-list validation, numbered 1 to 8 in alphabetical order. As
 * plain ints they share numbers with CWorkgroupConstant, so DuplicateEntry and
 * DistributionListWithZeroTable are both 2, and the compiler cannot tell them apart.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ValidateAddOrderTransTypeDistributionList.cs.
    /// </summary>
    public static class CProjectsConstant
    {
        public const int DistributionTypeCodeDoesntExists = 1;
        public const int DuplicateEntry = 2;
        public const int DuplicateExternalEntry = 3;
        public const int DuplicateGroupEntry = 4;
        public const int ProjectInputDataset = 5;
        public const int ResourceDoesnotExist = 6;
        public const int SystemError = 7;
        public const int TransTypeDml = 8;
    }
}
