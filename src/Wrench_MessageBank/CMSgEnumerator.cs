namespace Wrench_MessageBank
{
    /// <summary>
    /// Numbers of the resource (module RESOURCE) and order (module ORDER) messages, read by CProjects.ManageResource.cs.
    /// </summary>
    public static class CMSgEnumerator
    {
        /// <summary>Messages of module RESOURCE.</summary>
        public enum MSG_RESOURCE_MANAGEMENT
        {
            MSG_MANAGE_RESOURCE = 1,
            MSG_UNEXPECTED_ERROR = 2,
        }

        /// <summary>Messages of module ORDER.</summary>
        public enum MSG_ORDER_MANAGEMENT
        {
            MSG_INVALID_ORDER_ID = 1,
        }
    }
}
