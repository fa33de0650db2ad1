namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CSecurity.MethodGroup13.cs.
    /// </summary>
    public static class MessageNo
    {
        public const string ExceptionInModule = "ExceptionInModule";
        public const string InputTablesCountMismatch = "InputTablesCountMismatch";
        public const string Inputdatasetinimproperformat = "Inputdatasetinimproperformat";
    }
}
