namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by +Search.Criteria.cs.
    /// </summary>
    public static class CModuleMessageBank
    {
        public static class Documents
        {
            public const string ReferenceFieldUpdateErr = "ReferenceFieldUpdateErr";
        }
    }
}
