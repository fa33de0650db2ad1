namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CDefectManagement.NotifySnag.cs.
    /// </summary>
    public static class SubVersionSql
    {
        public enum Snags
        {
            ChangeNotificationStatus = 1,
            CloseSnag = 2,
            Detail = 3,
        }
    }
}
