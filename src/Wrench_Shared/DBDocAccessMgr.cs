namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.Revise.cs.
    /// </summary>
    public static class DBDocAccessMgr
    {
        public enum AccessAllowOrHoldOnRevise
        {
            ALLOWED = 1,
        }
    }
}
