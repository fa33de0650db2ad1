namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CUtility.34.cs.
    /// </summary>
    public static class CBizLogicSQLCollection
    {
        public const string GET_DUPLICATE_GROUP_DETAILS_SQL = "GET_DUPLICATE_GROUP_DETAILS_SQL";
        public const string GET_GROUP_DETAILS_SQL = "GET_GROUP_DETAILS_SQL";
        public const string GET_PROPERTY_MNGMT_GROUP_SQL = "GET_PROPERTY_MNGMT_GROUP_SQL";
        public const string REMOVE_PROPERTY_GROUP_SQL = "REMOVE_PROPERTY_GROUP_SQL";
        public const string UPDATE_PROPERTY_GROUP_SQL = "UPDATE_PROPERTY_GROUP_SQL";
    }
}
