namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CDefectManagement.CreateSnagGroup.cs.
    /// </summary>
    public static class EnumMessages
    {
        public const int CATCH_EXCEPTION_FAILURE = 2;
        public const int DATACONTRACT_EMPTY = 1;
    }
}
