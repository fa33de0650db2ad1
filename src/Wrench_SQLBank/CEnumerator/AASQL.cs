namespace Wrench_SQLBank.CEnumerator
{
    /// <summary>Access-control queries of the SQL bank; the value is the query number in the module the caller names.</summary>
    public enum AASQL
    {
        GetNextId = 4001,
        UserExistence = 4002,
        GetDomainPassword = 4003,
    }
}
