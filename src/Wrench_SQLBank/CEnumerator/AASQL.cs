namespace Wrench_SQLBank.CEnumerator
{
    /// <summary>Access-control queries of the SQL bank; the value is the query number in the module the caller names.</summary>
    public enum AASQL
    {
        GetNextId = 1,
        UserExistence = 2,
        GetDomainPassword = 3,
    }
}
