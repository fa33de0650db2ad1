namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Purpose of a one-time password.</summary>
        public enum OTPType
        {
            LOGIN = 1,
            FORGET = 2,
        }

        /// <summary>Authentication mode of a user or origin (the AUTHENTICATION_MODE column); CUSTOM takes the configured one.</summary>
        public enum AuthenticationMode
        {
            CUSTOM = 0,
        }

        /// <summary>SMS texts by event.</summary>
        public enum EventsIndex
        {
            OTP_AUTHENTICATION = 1,
        }

        /// <summary>Where a message is kept before it is sent.</summary>
        public enum StorageType
        {
            DB = 1,
        }

        /// <summary>BlObjectType groups the enums below.</summary>
        public static class BlObjectType
        {
            /// <summary>Recipient modes of a mail.</summary>
            public enum BLEnumerator
            {
                To = 1,
            }
        }
    }
}
