namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTender.DraftTender.cs.
    /// </summary>
    public static class CDataConfigMaster
    {
        public enum ConfigOperations
        {
            Add = 1,
            Edit = 2,
        }
    }
}
