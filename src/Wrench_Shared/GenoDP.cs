namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ReleaseProject.cs.
    /// </summary>
    public static class GenoDP
    {
        public const string GENO_KEY = "GENO_KEY";
    }
}
