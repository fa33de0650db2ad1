namespace Wrench_MessageBank
{
    public partial class CMsgManager
    {
        /// <summary>
        /// Numbers the sign-in code takes from the message manager: message numbers (for GetMessage)
        /// and query numbers (for CSQLManager.GetSQL) of the module the caller names with each.
        /// </summary>
        public static partial class MessageTypes
        {
            #region Constants

            /// <summary>Message of an unexpected error; {0} is the error text.</summary>
            public const int BizLogicException = 9000;

            #endregion

            #region Groups

            /// <summary>Sign-in messages and queries.</summary>
            public enum AccessControl
            {
                InvalidLoginID = 101,
                INVALID_SERVER_ID = 102,
                FAILED_TO_AUTHENTICATE_USER = 103,
                INVALID_PASSWORD = 104,
                FAILED_TO_GENERATE_TOKEN = 105,
                FAILED_TO_RETRIEVE_SYSTEM_SETTINGS = 106,
                FAILED_TO_GET_SERVER_DETAILS = 107,
                GetProfileIdByUserName = 201,
                GetOTPAuthdonUserRetry = 202,
                GetProfTmppwdPwdIP = 203,
                ValidateUserNamePassword = 204,
                GetAuthDetailsFromConfiguration = 205,
                GetAuthDetailsFromOriginConfig = 206,
                EnableIsStrongPwdFlag = 207,
            }

            /// <summary>Common sign-in messages and queries.</summary>
            public enum CommonErrors
            {
                InvalidLoginID = 101,
                GetAuthDetailsOnLoginName = 208,
            }

            /// <summary>User master messages.</summary>
            public enum UserMaster
            {
                FAILED_TO_RETRIEVE_USER_DETAILS = 108,
            }

            #endregion
        }
    }
}
