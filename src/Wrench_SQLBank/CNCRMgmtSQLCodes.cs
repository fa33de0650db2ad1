namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CDefectManagement.GetOriginWiseNCRStatusCount.cs.
    /// </summary>
    public static class CNCRMgmtSQLCodes
    {
        public const int GET_NCR_STATUS_FOR_ENG = 1;
        public const int GET_NCR_STATUS_FOR_OTHER_THAN_ENG = 2;
    }
}
