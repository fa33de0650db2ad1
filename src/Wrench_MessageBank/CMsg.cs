using System;
namespace Wrench_MessageBank
{
    /// <summary>
    /// Message numbers that callers name through CMsg; the value is the number in the bank file of the
    /// module the caller gives.
    /// </summary>
    public static partial class CMsg
    {
        #region Enums

        /// <summary>Numbers of the general labels: an unexpected error, a bad input and failed id checks.</summary>
        public enum Labels
        {
            ProgramException = 9008,
            Invalid_Data = 9001,
            Invalid_Payload = 9002,
            Generic_Fail = 9003,
            Invalid_Id = 9004,
            Invalid_Server_ID = 9005,
            NEW_Id_VALIDATION_FAILED = 9006,
            SQLGenNoData = 9007,
        }

        #endregion
    }
}

namespace Wrench_MessageBank
{
    /// <summary>Message and query numbers (banks keyed by the module the caller names) of the Master, Common and BizLogic pieces.</summary>
    public static partial class CMsg
    {
        public const int STANDARD_PARAM_VALIDATION_FAIL = 20001;
        public const int SYSTEM_ERROR_OCCURRED = 20002;
        /// <summary>Masters groups the numbers below.</summary>
        public static class Masters
        {
            /// <summary>Security numbers as the callers name them; each names its own entry.</summary>
            public enum Security
            {
                CREATE_USER = (int)Wrench_Shared.CEnumerator.Masters.Security.CREATE_USER,
                USER_NAME_AVAIL_QRY = 20004,
                USER_NAME_NOT_AVAIL = 20005,
                REQUIRED_SIGN_OFF_GROUP_PRIMARY = 20006,
                ONLY_ONE_GROUP_PRIMARY = 20007,
                INVALID_USER_GROUP = 20008,
                MANDATORY_USER_GROUP = 20009,
            }
            /// <summary>Config numbers as the callers name them; each names its own entry.</summary>
            public enum Config
            {
                CONFIGURATION_SETUP_NOT_SAVED = 20010,
            }
            /// <summary>Common numbers as the callers name them; each names its own entry.</summary>
            public enum Common
            {
                MANDATORY_FIELD = 20011,
                DATABASEERROR = 20012,
                UDF_SCHEMA = 20013,
                EXCEPTION = 20014,
            }
            /// <summary>Users numbers as the callers name them; each names its own entry.</summary>
            public enum Users
            {
                SYSTEM_USER_NOT_TO_BE_USED = 20015,
                LOGIN_NAME_CANNOT_CONTAIN = 20016,
                LOGIN_NAME_LENGTH_EXCEEDING = 20017,
                LOGINNAME_IS_INACTIVE = 20018,
                LOGINNAME_IS_DISABLED = 20019,
                GET_LOGIN_ORIGIN_DET = 20020,
                EMPTY_OPERATOR = 20021,
                NOT_AUTHORIZED_FOR_OPERATOR_TYPE = 20022,
                NOT_AUTHORIZED_FOR_OPERATOR = 20023,
                MANDATORY_DESIGNATION = 20024,
                MOBILE_COUNTRY_CODE_INVALID = 20025,
                MOBILE_NO_INVALID = 20026,
                PHONE_NO_INVALID = 20027,
                MOBILE_NO_RESTRICT_COUNTRY_CODE = 20028,
                USER_EMAIL_DUPLICATION_CHECK = 20029,
                USER_PH_NO_DUPLICATION_CHECK = 20030,
                USER_EXT_MAIL_PHNO_DUPLICATION_CHECK = 20031,
                USER_EMAIL_PH_NO_ALREADY_EXIST = 20032,
                USER_EMAIL_ALREADY_EXIST = 20033,
                USER_PH_NO_ALREADY_EXIST = 20034,
                APPROVER_USER_EMAIL_ALREADY_EXIST = 20035,
                GET_OPERATOR_AUTH_MODE_DET = 20036,
                EMPTY_MULTI_FACTOR_AUTH_OTP_EMAIL = 20037,
                EMPTY_MULTI_FACTOR_AUTH_OTP_MOBILE = 20038,
                SHORT_NAME_ALREADY_EXIST = 20039,
                SIGNATURE_FILE_NAME_EMPTY = 20040,
                INVALID_SIGNATURE_FILE_TYPE = 20041,
                INVALID_IMAGE_FILE_ID = 20042,
                IMAGE_FILE_URL_EMPTY = 20043,
                NOT_AUTHORIZED_USER_GROUP = 20044,
                INVALID_PLANT = 20045,
                ALLOW_STRONG_PWD = 20046,
                USER_NAME_CANNOT_CONTAIN = 20047,
                GET_USER_NAME_WITH_ID = 20048,
            }
            /// <summary>User numbers as the callers name them; each names its own entry.</summary>
            public enum User
            {
                GET_ACCESSIBLE_TENANT_DET = 20049,
                EMAIL_FORMAT_INVALID = 20050,
                USER_EMAIL_DUPLICATION_VAL_FOR_AUTH_SETUP = 20051,
                USER_PH_NO_DUPLICATION_VAL_FOR_AUTH_SETUP = 20052,
                IMAGE_FILE_NAME_EMPTY = 20053,
                INVALID_IMAGE_FILE_TYPE = 20054,
            }
        }
        /// <summary>Common numbers as the callers name them; each names its own entry.</summary>
        public enum Common
        {
            DATABASEERROR = 20055,
            PROPERTY = 20056,
            PROPERTY_REQUIRED = 20057,
        }
        /// <summary>Master numbers as the callers name them; each names its own entry.</summary>
        public enum Master
        {
            NAME_AVAILABLE_FOR_NON_ADMIN_USER_AS_DISABLED = 20058,
            NAME_AVAILABLE_FOR_NON_ADMIN_USER_AS_ACTIVE = 20059,
            NAME_AVAILABLE_AS_DISABLED = 20060,
            NAME_AVAILABLE_AS_ACTIVE = 20061,
        }
    }
}
