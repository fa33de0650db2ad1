namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.24.cs.
    /// </summary>
    public static class RevisionProject
    {
        public const int INT_REV_NO = 1; // REVIEW
    }
}
