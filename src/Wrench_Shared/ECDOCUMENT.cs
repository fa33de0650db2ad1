namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.FlushCRWorkflow.cs.
    /// </summary>
    public static class ECDOCUMENT
    {
        public const int INVALID_USER_REVISION = 1;
        public const int REVISION_INFORMATION = 2;
    }
}
