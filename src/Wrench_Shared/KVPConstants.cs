namespace Wrench_Shared
{
    /// <summary>
    /// Key values the risk management callers compare the OPERATION_ID of their items with.
    /// </summary>
    public static class KVPConstants
    {
        /// <summary>Operations on an item; the same values as CEnumerator.OperationType.</summary>
        public enum OPERATION_ENUMS
        {
            CREATE = (int)CEnumerator.OperationType.Create,
            UPDATE = (int)CEnumerator.OperationType.UPDATE,
        }
    }
}
