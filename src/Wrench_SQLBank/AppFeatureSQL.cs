namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.GetObjectPersonalFolderDetails_New.cs.
    /// </summary>
    public enum AppFeatureSQL
    {
        GET_CONFIG_FROM_IS_LIVE = 1,
    }
}
