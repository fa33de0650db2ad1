namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.GetObjectPersonalFolderDetails_New.cs.
    /// </summary>
    public enum CodeTableSQL
    {
        CT_SEL_CHAR_LIST = 1,
    }
}
