namespace Wrench_MessageBank
{
    /// <summary>Messages of the RB module, grouped by the method that gives them.</summary>
    public static class RBMsgSet
    {
        /// <summary>Messages of GetChangeOrderDetails; the value is the message number in the RB module.</summary>
        public enum GetChangeOrderDetailsRB
        {
            UNKNOWN = 1,
            MISSING_CHANGEORDER_ID = 2,
            CATCH_EXCEPTION = 3,
        }
    }
}
