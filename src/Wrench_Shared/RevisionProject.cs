namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ReleaseProject.cs.
    /// </summary>
    public static class RevisionProject
    {
        public const string INT_REV_NO = "INT_REV_NO";
    }
}
