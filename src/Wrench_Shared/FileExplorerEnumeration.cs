namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.UpdateProject.cs.
    /// </summary>
    public static class FileExplorerEnumeration
    {
        public enum ProcessID
        {
            PROCESS_ID = 1,
        }
    }
}
