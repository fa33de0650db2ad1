namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.GetObjectPersonalFolderDetails_New.cs.
    /// </summary>
    public enum UtilitiesSQL
    {
        PROJECTS_SECURITY_QUERY = 30228,
        PROJECTS_SECURITY_WHERE_QUERY = 2,
        PROJECTS_SECURITY_WITHOUT_INDEPENDENT_DOCS = 3,
        PROJECTS_SECURITY_WITH_INDEPENDENT_DOCS = 4,
        USERS_PROJECTS = 9,
    }
}
