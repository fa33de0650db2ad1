namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.ObsoleteWFTeamMaster.cs.
    /// </summary>
    public static class CSystemEnumerator
    {
        public enum OperationType
        {
            READ = 1,
        }
    }
}
