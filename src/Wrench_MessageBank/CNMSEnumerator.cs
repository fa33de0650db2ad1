namespace Wrench_MessageBank
{
    /// <summary>
    /// Numbers of the messages of module NUCLEUS, read by CProjects.ManageResource.cs.
    /// </summary>
    public static class CNMSEnumerator
    {
        /// <summary>Drive integration messages.</summary>
        public enum MSG_NUCLEUS_WRENCH_DRIVE
        {
            MSG_INVALID_SERVER_ID = 1,
        }
    }
}
