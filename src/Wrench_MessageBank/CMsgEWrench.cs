namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CSecurity.RemoveUserPropertySecurityUserWise.cs.
    /// </summary>
    public static class CMsgEWrench
    {
        public const int SHEET_HAS_UNFORMED_TABLES = 1;
    }
}
