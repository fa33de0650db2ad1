namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.22.cs.
    /// </summary>
    public static class FileExplorerEnumeration
    {
        public enum ProcessID
        {
            PROCESS_ID = 1,
        }
    }
}
