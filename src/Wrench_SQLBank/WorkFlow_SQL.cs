namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CChangeManagement.RejectCR.cs.
    /// </summary>
    public static class WorkFlow_SQL
    {
        public const int GET_LOCKED_RUN_ID = 1;
    }
}
