namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.GetObjectPersonalFolderDetails_New.cs.
    /// </summary>
    public enum SystemSQL
    {
        DOC_SET_BY_USERS_WITH_RESTRICTED_ORIGINS = 1,
    }
}
