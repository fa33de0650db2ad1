namespace Wrench_SQLBank.CEnumerator
{
    /// <summary>Cost queries of the SQL bank, grouped by the method that runs them.</summary>
    public static class CCost
    {
        /// <summary>Change-order queries; the value is the query number in the module the caller names.</summary>
        public enum GetChangeOrderDetails
        {
            SQLQuery_GetChangeOrederDetails = 5101,
            SQLQuery_GetChangeOrderItemDtlList = 5102,
            SQLQuery_GetChangeOrderFilterList = 5103,
        }
    }
}
