namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ReleaseProject.cs.
    /// </summary>
    public static class TrnWSConfiguration
    {
        public static class ConfigListSQL
        {
            public const int STR_SQL_ID_EXACT_SERVER_COUNT = 1;
        }
    }
}
