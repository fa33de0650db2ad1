/*
 * Holds field names as string constants, and every value spells its constant's name exactly, so
 * CFieldNames.ORDER_ID reads "ORDER_ID". Changing a value changes the name looked up, while code
 * that names the constant still compiles.
 */
namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ManageLifecycle.cs.
    /// </summary>
    public static class CFieldNames
    {
        public const string AGING_DAYS = "AGING_DAYS";
        public const string APPROVER = "APPROVER";
        public const string CAN_MANAGE_OTHERS_TIMELOG = "CAN_MANAGE_OTHERS_TIMELOG";
        public const string ESTIMATED_EFFORT = "ESTIMATED_EFFORT";
        /// <summary>
        /// Constants run in ordinal alphabetical order, so ORDER_ID precedes ORD_LCS_ID because 'E'
        /// sorts before '_'.
        /// </summary>
        public const string ORDER_ID = "ORDER_ID";
        public const string ORD_LCS_ID = "ORD_LCS_ID";
        public const string PROCESS_ID = "PROCESS_ID";
        public const string RESTRICT_OVERRIDING_ON_TRANSMITTAL = "RESTRICT_OVERRIDING_ON_TRANSMITTAL";
        public const string REV_SERIES_ID = "REV_SERIES_ID";
        public const string STATUS_CODE = "STATUS_CODE";
        public const string STATUS_DESC = "STATUS_DESC";
        public const string TRANS_TYPE_CODE = "TRANS_TYPE_CODE";
        public const string USER = "USER";
        public const string USE_EXISTING_REV_SERIES = "USE_EXISTING_REV_SERIES";
    }
}
