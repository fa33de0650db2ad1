namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CDefectManagement.3.cs.
    /// </summary>
    public static class EnumMessages
    {
        public const string CATCH_EXCEPTION_FAILURE = "CATCH_EXCEPTION_FAILURE";
        public const int DATACONTRACT_EMPTY = 1;
    }
}
