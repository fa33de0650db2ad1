namespace Wrench_SQLBank
{
    /// <summary>
    /// Numbers of the queries read by CDocument.GetRevisionInfoBulkObsoleted.cs from the module's SQL bank.
    /// </summary>
    public enum BIZDocumentSQL
    {
        GetDocumentInfo = 1,
        GetGenealogyRevisionSeries = 2,
        GetUserRevisionInfo = 3,
        GetRevisionInfo = 4,
        GetDocumentNextRevision = 5,
    }
}
