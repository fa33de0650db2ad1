namespace Wrench_SQLBank
{
    /// <summary>
    /// Numbers of the queries read by CDocument.GetRevisionInfoBulkObsoleted.cs from the module's SQL bank.
    /// </summary>
    public enum BIZ_CHANGE_ORDER_SQL
    {
        GetChangeOrderRevision = 1,
        GetLifeCycleStatusRevision = 2,
    }
}
