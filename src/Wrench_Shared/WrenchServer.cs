namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CDocument.CommentConsolidation.cs.
    /// </summary>
    public static class WrenchServer
    {
        public enum ServerType
        {
            Satellite = 1,
        }
    }
}
