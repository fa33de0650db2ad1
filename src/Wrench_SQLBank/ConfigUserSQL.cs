namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.GetObjectPersonalFolderDetails_New.cs.
    /// </summary>
    public enum ConfigUserSQL
    {
        GET_OBJECT_PERSONAL_FOLDER_DETAILS_NEW = 1,
        GET_SEL_USERS = 2,
    }
}
