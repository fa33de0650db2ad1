namespace Wrench_Shared
{
    public partial class CMessage
    {
        #region Message numbers

        /// <summary>Message number: the licence is missing or invalid.</summary>
        public const int INVALID_LICENSE = 1001;
        /// <summary>Message number: the licence has expired.</summary>
        public const int LICENCE_EXPIRED = 1002;
        /// <summary>Message number: the module licence is missing or invalid.</summary>
        public const int INVALID_LICENSE_MODULE = 1003;
        /// <summary>Message number: the sign-in log was not updated.</summary>
        public const int LOG_NOT_UPDATED = 1004;
        /// <summary>Message number: the system controls could not be read.</summary>
        public const int CONTROLS_FAILURE = 1005;

        #endregion
    }
}
