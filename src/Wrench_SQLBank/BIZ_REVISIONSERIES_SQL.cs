namespace Wrench_SQLBank
{
    /// <summary>
    /// Numbers of the queries read by CDocument.GetRevisionInfoBulkObsoleted.cs from the module's SQL bank.
    /// </summary>
    public enum BIZ_REVISIONSERIES_SQL
    {
        GetCompareLifeCycleRevisionSeries = 1,
        GetGRSInfo = 2,
        GetNextRevision = 3,
    }
}
