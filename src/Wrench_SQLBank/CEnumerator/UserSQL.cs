namespace Wrench_SQLBank.CEnumerator
{
    /// <summary>User queries of the SQL bank; the value is the query number in the module the caller names.</summary>
    public enum UserSQL
    {
        GetLoginExpiryTime = 4004,
    }
}
