namespace Wrench_Shared
{
    /// <summary>
    /// Names of the internal tables read by CMaster.ValidateUpdateActivityMaster.cs.
    /// </summary>
    public static class CInternalDBTables
    {
        public const string DISCIPLINE_MSTR = "DISCIPLINE_MSTR";
        public const string ORDER_TYPE_MSTR = "ORDER_TYPE_MSTR";
        public const string TSHT_ACTIVITY_MASTER = "TSHT_ACTIVITY_MASTER";
        public const string WF_TEAM_MST = "WF_TEAM_MST";
    }
}
