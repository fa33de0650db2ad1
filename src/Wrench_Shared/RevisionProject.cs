namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.24.cs.
    /// </summary>
    public static class RevisionProject
    {
        public const string INT_REV_NO = "INT_REV_NO";
    }
}
