namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CDefectManagement.GetOriginWiseNCRStatusCount.cs.
    /// </summary>
    public static class CNCRMgmtMsgCodes
    {
        public const int NCR_MGMT_MSG_EXCEPTION_IN_GET_NCR_LIST = 1;
        public const int NCR_MGMT_MSG_MANDATORY_FILTER_CRITERIA = 2;
    }
}
