namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CSecurity.PropertySecurityUserWise.cs.
    /// </summary>
    public static class MessageNo
    {
        public const int ExceptionInModule = 1;
        public const int InputTablesCountMismatch = 9;
        public const int Inputdatasetinimproperformat = 3;
    }
}
