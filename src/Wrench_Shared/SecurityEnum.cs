namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CPersonalFolder.PersonalFolderCreate.cs.
    /// </summary>
    public static class SecurityEnum
    {
        public enum EntityType
        {
            GROUP = 52, // the publication PersonalFoldePublish reads (PersonalFolderNodeType.Groups, PublishChild's 52)
            ORDER = 5, // PersonalFolderNodeType.ProjectPublishingPlans, PublishChild's 5
            USER = 20,
        }
        public enum OrderProperties
        {
            ORDER_USERS = 1,
        }
    }
}
