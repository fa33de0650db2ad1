/*
 * Property group query numbers 1 to 5 as int constants, so callers use them with no cast and
 * compile each value into themselves.
 */
namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CUtility.UpdatePropertyGroup.cs.
    /// </summary>
    public static class CBizLogicSQLCollection
    {
        public const int GET_DUPLICATE_GROUP_DETAILS_SQL = 1;
        public const int GET_GROUP_DETAILS_SQL = 2;
        public const int GET_PROPERTY_MNGMT_GROUP_SQL = 3;
        public const int REMOVE_PROPERTY_GROUP_SQL = 4;
        public const int UPDATE_PROPERTY_GROUP_SQL = 5;
    }
}
