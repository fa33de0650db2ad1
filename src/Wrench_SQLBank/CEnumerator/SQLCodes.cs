namespace Wrench_SQLBank.CEnumerator
{
    /// <summary>Risk queries of the SQL bank; the value is the query number in the module the caller names.</summary>
    public enum SQLCodes
    {
        Risk_GetRecord = 5201,
        Risk_CheckUser = 5202,
        Risk_CheckCategory = 5203,
    }
}
