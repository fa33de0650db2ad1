namespace Wrench_Shared
{
    /// <summary>
    /// Mail message and query numbers that CMail.IsMailRequired.cs reads through using static.
    /// </summary>
    public static class CMessageClass
    {
        public static class CMailMessages
        {
            public const int ERRFAILMAILID = 9;
            public const int ERRLOGINNAMESINVALID = 15;
            public const int ERRMAILIDNOTFOUND = 3;
            public const int ERRNOMAILIDTOASSIGN = 4;
            public const int ERRUNABLETOFINDSERVERID = 5;
        }
        public enum QueryNames
        {
            SQLGETMAILFOLDERINFO = 9112,
            SQLGETMAILID = 2,
        }
    }
}
