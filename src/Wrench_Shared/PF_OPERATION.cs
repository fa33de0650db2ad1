namespace Wrench_Shared
{
    /// <summary>
    /// What a personal folder rule row asks for (OPERATION_ID of personalFolderRules; the numbers of CEnumerator.CommonData.AutoSearch).
    /// </summary>
    public enum PF_OPERATION
    {
        ADD = CEnumerator.CommonData.AutoSearch.ADD,
        DELETE = CEnumerator.CommonData.AutoSearch.DELETE,
        MODIFY = CEnumerator.CommonData.AutoSearch.EDIT,
    }
}
