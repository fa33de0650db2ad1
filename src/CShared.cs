namespace PelvaNix
{
    /// <summary>
    /// Names and numbers read by CMaster.30.cs, CWorkflow.34.cs.
    /// </summary>
    public static class CShared
    {
        public static class CEnumerator
        {
            public static class ReturnCode
            {
                public const string InternalError = "InternalError";
            }
        }
        public const string CMessage = "CMessage";
    }
}
