/*
 * Message numbers nested one class deep, used as plain ints.
 */
namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CProjects.RemoveNonProjectResources.cs.
    /// </summary>
    public static class CMsgEnum
    {
        public static class CMessageConstants
        {
            /// <summary>
            /// Values are neither in name order nor contiguous. Each is a bank key of its own.
            /// </summary>
            public const int INVALID_PARM = 9;
            public const int ORDER_RESOURCE_SETTINGS_NOT_SET = 15;
            public const int RESOURCE_BOOKING_NOT_AVAILABLE = 3;
            public const int UNHANDLED_EXCEPTION = 4;
            public const int VALID_DISCIPLINE_CODE_NOT_FOUND = 5;
        }
    }
}
