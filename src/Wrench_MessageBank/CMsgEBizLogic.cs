namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CSecurity.RemoveUserPropertySecurityUserWise.cs.
    /// </summary>
    public static class CMsgEBizLogic
    {
        public const int EXCEPTION = 15;
        public const int INCOMPLETE_DETAILS = 9;
        public const int USER_IS_NOT_AUTHORIZED = 3;
    }
}
