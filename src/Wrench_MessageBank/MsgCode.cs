/*
 * Eleven untyped int message numbers, 1 to 11, assigned in alphabetical order of their names.
 */
namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.ValidateManageNotificationForTaskGenealogy.cs.
    /// </summary>
    public static class MsgCode
    {
        /// <summary>
        /// As plain const ints rather than an enum, these can be passed anywhere an int is taken.
        /// Once a value is copied into a caller, nothing ties it to this class.
        /// </summary>
        public const int ERR_INVALID_CONFIG_NOTIFICATION_EVENT_TYPE = 1;
        public const int ERR_INVALID_PARAMETER = 2;
        public const int ERR_INVALID_TASK_GENO_KEY = 3;
        public const int ERR_INVALID_USER_NOTIFICATION = 4;
        public const int ERR_INVALID_USER_NOTIFICATION_ALREADY_EXIST = 5;
        public const int ERR_INVALID_USER_NOTIFICATION_ALREADY_EXIST_GROUP = 6;
        public const int ERR_INVALID_USER_NOTIFICATION_GROUP = 7;
        public const int ERR_INVALID_USER_NOTIFICATION_ID = 8;
        public const int ERR_INVALID_USER_NOTIFICATION_RECORD = 9;
        public const int ERR_INVALID_USER_NOTIFICATION_UPDATE = 10;
        public const int ERR_TASK_VALIDATION = 11;
    }
}
