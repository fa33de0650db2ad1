namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.FlushCRWorkflow.cs.
    /// </summary>
    public static class ECF
    {
        public const int InvalidRequest = 1;
    }
}
