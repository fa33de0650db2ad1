namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CProjects.ReleaseProject.cs.
    /// </summary>
    public static class ProjectSQLConstants
    {
        public const int STR_ORDER_SQL_001 = 30031;
        public const int STR_ORDER_SQL_1001 = 2;
    }
}
