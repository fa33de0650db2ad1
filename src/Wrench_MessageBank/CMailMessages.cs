namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMail.8.cs.
    /// </summary>
    public static class CMailMessages
    {
        public const int ERRFAILMAILID = 1;
        public const int ERRLOGINNAMESINVALID = 2;
        public const int ERRMAILIDNOTFOUND = 3;
        public const int ERRNOMAILIDTOASSIGN = 4;
        public const int ERRUNABLETOFINDSERVERID = 5;
    }
}
