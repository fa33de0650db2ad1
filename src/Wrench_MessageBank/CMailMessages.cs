namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMail.8.cs.
    /// </summary>
    public static class CMailMessages
    {
        public const string ERRFAILMAILID = "ERRFAILMAILID";
        public const string ERRLOGINNAMESINVALID = "ERRLOGINNAMESINVALID";
        public const string ERRMAILIDNOTFOUND = "ERRMAILIDNOTFOUND";
        public const string ERRNOMAILIDTOASSIGN = "ERRNOMAILIDTOASSIGN";
        public const string ERRUNABLETOFINDSERVERID = "ERRUNABLETOFINDSERVERID";
    }
}
