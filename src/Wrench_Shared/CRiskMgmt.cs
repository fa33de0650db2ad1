/*
 * Two enums for risk-list handling: eMsgNumbers, numbered 1 to 8, and eSQLBank, numbered 1 and 2.
 * Their numbers overlap, and CRiskProf.eSQLBank.GetRiskItemDates is also 1, like
 * GetDeletedRiskData here. They stay distinct only while kept in their own types.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CRiskManagement.GetDeletedRiskList.cs.
    /// </summary>
    public static class CRiskMgmt
    {
        public enum eMsgNumbers
        {
            RiskIDNotProvided = 1,
            RiskIssueAlreadyExist = 2,
            RiskIssueIDNotLinked = 3,
            RiskItemAlreadyExist = 4,
            RiskItemCanNotbeIssues = 5,
            RiskItemIDNotLinked = 6,
            RiskObjectsNotUnique = 7,
            eGetDeletedRiskList = 8,
        }
        public enum eSQLBank
        {
            GetDeletedRiskData = 1,
            GetSelectRiskItemDates = 2,
        }
    }
}
