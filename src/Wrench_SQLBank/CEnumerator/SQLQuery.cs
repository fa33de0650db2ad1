namespace Wrench_SQLBank.CEnumerator
{
    /// <summary>Payment-term queries of the SQL bank; the value is the query number in the module the caller names.</summary>
    public enum SQLQuery
    {
        GET_CONTRACTS_PAYMENT_TERM = 5001,
        GET_ORDERS_PAYMENT_TERM = 5002,
        GET_VENDORREQUEST_PAYMENT_TERM = 5003,
    }
}
