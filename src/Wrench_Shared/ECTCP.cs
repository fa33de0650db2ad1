namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.FlushCRWorkflow.cs.
    /// </summary>
    public static class ECTCP
    {
        public const int MANDATORY_WARNING_MSG_CR_OPEN = 1;
    }
}
