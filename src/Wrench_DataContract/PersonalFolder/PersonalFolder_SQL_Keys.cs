namespace Wrench_DataContract.PersonalFolder
{
    /// <summary>
    /// Numbers of the PERSONAL_FOLDER queries that withdraw a folder's shares (CPersonalFolder.PersonalFolderUnPublish.cs).
    /// </summary>
    public enum PersonalFolder_SQL_Keys
    {
        DELETE_FOLDER = 4001,
        DELETE_CHILD_FOLDER = 4002,
        DELETE_DC = 4003,
        DELETE_DC_DOCUMENT_CATEGORY = 4004,
        DELETE_INDIVIDUAL_DC = 4005,
    }
}
