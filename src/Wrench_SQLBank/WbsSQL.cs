namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.GetObjectPersonalFolderDetails_New.cs.
    /// </summary>
    public enum WbsSQL
    {
        GET_WBS_ORDER_BY_TASK_CODE = 1,
        GET_WBS_ORDER_BY_TASK_NAME = 2,
    }
}
