namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CSearch.MakeFilterCondition.cs.
    /// </summary>
    public static class CModuleMessageBank
    {
        public static class Documents
        {
            public const int CreationSucceeded = 1;
            public const int ReferenceFieldUpdateErr = 2;
        }
    }
}
