namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ReleaseProject.cs.
    /// </summary>
    public static class TrnOrderLine
    {
        public const string PROCESS_ID = "PROCESS_ID";
    }
}
