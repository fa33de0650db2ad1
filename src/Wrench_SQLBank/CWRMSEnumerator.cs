namespace Wrench_SQLBank
{
    /// <summary>
    /// Numbers of the drive access queries in the SQL bank (module WRENCH), read by CProjects.ManageResource.cs.
    /// </summary>
    public static class CWRMSEnumerator
    {
        /// <summary>Removal of a user's or an external contact's access to an object.</summary>
        public enum DEL_WINDOWS_ACCESS
        {
            SEC_USER = 1,
            DEL_PERMISSIONS = 2,
            SEC_EXTERNAL = 3,
            DEL_EXTERNAL = 4,
        }
    }
}
