using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Utilities groups the enums below and the numbers callers read from it directly.</summary>
        public static class Utilities
        {
            public const int ERROR_RELEASIN_TRANSMITTAL = 1;
            public const int SQL = 3;
            public const int UTIL_SQLBANK_GetCustomUIViewOrderLinkHeaderDetail_V3 = 4;
            public const int UTIL_SQLBANK_GetCustomUIViewPropertySetDetail = 5;
            public const int UTIL_SQLBANK_GetCustomUIViewPropertySetHeader = 6;
            public const int UTIL_SQLBANK_GetUserOperationLogs = 7;
            /// <summary>AuthenticationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum AuthenticationType
            {
                EMAIL = 1,
                SMS = 2,
            }
            /// <summary>CacheItemType values as CUtility.ManageOldData's CACHE_DETAILS inserts write them: 0 with an empty CACHE_ITEM_ID, 1 with the setting's label as CACHE_ITEM_ID.</summary>
            public enum CacheItemType
            {
                NoItem = 0,
                NamedItem = 1,
            }
            /// <summary>CacheType values as CUtility.ManageOldData's CACHE_DETAILS inserts write them, named by the USER_CACHE and MESSAGE_SETTING columns they copy.</summary>
            public enum CacheType
            {
                MY_DOC_GENO_KEY = 28,
                PROJECT_GENO_KEY = 29,
                EXPLORER_GENO_KEY = 30,
                SHOW_ALL_REVISIONS = 32,
                CHECK_OUT_MANAGER_HIDE = 33,
                CHECK_IN_MANAGER_HIDE = 34,
                CHECK_IN_KEEP_DOC_AS_CHECKOUT = 35,
                MAIL_DRAG_DROP = 36,
                HIDE_PRJ_HDR_DTLS = 37,
                DOUBLE_CLICK_OPERATION = 38,
                INHERIT_DOC_PROPS = 39,
                SEARCH_BOTH = 40,
                TASK_CLIENT_VENDER_DUP = 41,
                DOCUMENT_VIEW = 42,
            }
            /// <summary>Date format CUtility applies when it writes a date as text; None is the default format, every other name its own format.</summary>
            public enum CustomDateFormat
            {
                None = 0,
                NONE = None,
                CalendarDate = 1,
                CurrentDateTime = 2,
                CustomDateFormat1 = 3,
                Database = 4,
                DataBaseDateFormat = 5,
                DatabaseDateFormat = DataBaseDateFormat,
                DATABASE_DATEFORMAT_OUT = 6,
                DATABASE_DATETIME = 7,
                DATABASE_UTC = 8,
                DATE_1 = 9,
                DateAndTimeForLog = 10,
                DateMonthYear = 11,
                DATEONLY = 12,
                DateOnly = DATEONLY,
                DateOnlyFormat = 13,
                DATETIME = 14,
                DateTime = DATETIME,
                DateTimeFormat_Default = 15,
                DateTimeSeconds = 16,
                DateTimeWebFormat = 17,
                DATE_WITH_TIME_FF5678 = 18,
                DbDate = 19,
                DBDateFormat = 20,
                DBDateTime = 21,
                DBFormat = 22,
                DB_READY_DATE_TIME = 23,
                DBTimeStamp = 24,
                DB_TIMESTAMP = DBTimeStamp,
                DBTimeStampFormat = 25,
                DDMMMYYYY = 26,
                ddMMMyyyy = DDMMMYYYY,
                dd_mmm_yyyy = DDMMMYYYY,
                dd_mmm_yyyy_hh_mm_ss_ttt = 27,
                DDMMMYYYY_NN_ONLY = 28,
                DD_MM_YY = 29,
                DDMMYYYY = 30,
                DD_MM_YYYY = DDMMYYYY,
                DD_MM_YYYY_HH_MM_SS = 31,
                DD_MM_YYYY_HH_MM_SS_TT = 32,
                DD_MONTH_YY_HH_MM_AMPM = 33,
                DD_SLASH_MM_SLASH_YYYY = 34,
                dd_slash_mm_slash_yyyy = DD_SLASH_MM_SLASH_YYYY,
                DEFAULT = 35,
                Default = DEFAULT,
                DefaultFormat = 36,
                DisplayDate = 37,
                DisplayDateTimeFormat = 38,
                dMMMyyyy = 39,
                dtSQLDate = 40,
                eROW_INSERT_DATE_FORMAT = 41,
                ForCompare = 42,
                Full = 43,
                GENERAL = 44,
                GetDateTime = 45,
                InternationalSortableDate = 46,
                LOCALE = 47,
                LOG = 48,
                Max_DateTime = 49,
                MicrosoftCompatibleDate = 50,
                MMDDYYYY = 51,
                MM_DD_YYYY = 105,
                MMDDYYYYAMPM = 52,
                mmm_dd_yyyy_hh_mm_AMPM = 53,
                MMMM_ddSpace_yyyy = 54,
                MonthDayYear = 55,
                MSAccess = 56,
                MSSQLDateTimeFormat = 57,
                MSSQLFormat = 58,
                NoFormat = 59,
                NoFormatting = 60,
                NotApplicable = 61,
                NOT_SET = 62,
                NULL = 63,
                Null = NULL,
                ORACLE = 64,
                Others = 65,
                RegularSQLDateTime = 66,
                SendDbDateTimeFormat = 67,
                Serial = 68,
                ShortMonth = 69,
                Slashed = 70,
                SQL = 71,
                Sql = SQL,
                SQLDateTime = 72,
                SQLDatetime = SQLDateTime,
                SQL_DATETIME_DB = 73,
                SQLDBCompatibleDateTime = 74,
                SQLReadyDateAndTime = 75,
                SQL_SERVER_FORMAT = 76,
                STANDARD = 77,
                Standard = STANDARD,
                SYSTEM = 78,
                System = SYSTEM,
                SystemDate = 79,
                SystemDateFormat = 80,
                SystemDateTime = 81,
                SYSTEM_DEFINED = 82,
                TIME_STAMP_TOSECONDS = 83,
                TimeZoneBased = 84,
                TimeZoneFormat = 85,
                Type0 = 86,
                UnspecifiedFormat = 87,
                US = 88,
                WithoutTime = 89,
                WithTimeAndMonthName = 90,
                WRENCH_FULL_DATE_TIME_FINANCIAL_YEAR = 91,
                WrenchTimeStamp = 92,
                xDefault = 93,
                YearMonthDate = 94,
                YouForgotWhatYouAre3 = 95,
                YYYMMDD = 96,
                YYYYMMDD = 97,
                yyyyMMdd = YYYYMMDD,
                yyyy_MM_dd = YYYYMMDD,
                YYYYmmDDhhMMss = 98,
                yyyyMMddHHmmss = YYYYmmDDhhMMss,
                YYYYMMDD_HHMMSS24 = 99,
                yyyymmdd_hyphen_with_time = 100,
                ddMMyyHHmmss = 101,
                DateTimeInFull = 102,
                SQLDBDateFormat = 103,
                SQL_FORMAT = 104,
            }
            /// <summary>CustomPropertyType values as the callers name them; spellings of one name are aliases.</summary>
            public enum CustomPropertyType
            {
                // CreateSnag saves the snag's custom properties and logs the snag under this type, where UpdateSnag and GetSnagDetails name Objects.SNAG.
                Snag = (int)Objects.SNAG,
            }
            /// <summary>CustomUIViewOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum CustomUIViewOperation
            {
                ADD_CUST_VIEW = 1,
                ADD_PROPERTY_GROUP = 2,
                ADD_PROPERTY_SET = 3,
                DEFAULT_CUST_VIEW = 4,
                DEL_CUST_VIEW = 5,
                DELINK_CUST_VIEW = 6,
                DEL_PROPERTY_GROUP = 7,
                DEL_PROPERTY_SET = 8,
                LINK_CUST_VIEW = 9,
                UPD_CUST_VIEW = 10,
                UPD_PROPERTY_GROUP = 11,
                UPD_PROPERTY_SET = 12,
            }
            /// <summary>DeviceType values as the callers name them; spellings of one name are aliases.</summary>
            public enum DeviceType
            {
            }
            /// <summary>DurationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum DurationType
            {
                Days = 1,
                WorkingDays = Days,
            }
            /// <summary>Etc values as the callers name them; spellings of one name are aliases.</summary>
            public enum Etc
            {
                Singular = 1,
            }
            /// <summary>Generate values as the callers name them; spellings of one name are aliases.</summary>
            public enum Generate
            {
                Code = 1,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                BackgroundProcessId = 1,
                BulkOperationId = 3,
                BulkOperation = BulkOperationId,
                BULK_OPERATIONS_ID = BulkOperationId,
                CONFIG_CACHE_ID = ConfigId,
                ConfigId = 6,
                CostChangeRequestId = 64,
                CriteriaID = 7,
                CustomViewId = 8,
                CustomViewId_CUI = 9,
                CustomViewLinkId_CUI = 10,
                CustomViewPropertyDetailId_CUI = 11,
                DEVICE_REGISTRATION_ID = 12,
                DeviceRegistrationId = DEVICE_REGISTRATION_ID,
                DriveAffectivityId = 13,
                DriveLogId = 14,
                eCustUIViewID = CustomViewId_CUI,
                EMAIL_ADDRESS_BOOK_MST = EmailAddressId,
                EmailAddressId = 17,
                GeneralCOPId = 18,
                GeneralId = 19,
                GeneralRFIId = 20,
                GeneralRiskRegisterId = 21,
                GENO_KEY = 22,
                JMSoperationId = 23,
                JobId = 24,
                Link = LinkId,
                LinkAccessId = 26,
                LINK_ACCESS_TRACK = LinkAccessId,
                LinkId = 28,
                LinkOTPId = 29,
                MENU_SETTINGS = MenuSettingsId,
                MenuSettingsId = 31,
                ModuleAccessControlPublish = VIEW_PUBLISH_ID,
                NOTIFICATION_ID = 33,
                NotificationId = NOTIFICATION_ID,
                NotificationLogId = 34,
                NOTIFICATION_OPERATION_LOG = NotificationLogId,
                NotificationProcess = 36,
                NotificationProcessId = 37,
                NWFGenericWFId = 38,
                NWFMailMapping = 39,
                OptimizationId = 40,
                OTPDetailsId = 41,
                OTPId = 42,
                PERSONAL_FOLDER = 43,
                PROCESS_BATCH = 44,
                PropertyGroupID = 45,
                PropertyGroup_ID = PropertyGroupID,
                PropertySetID = 46,
                PUSH_NOTIFICATION_REGISTER = PushNotificationRegisterId,
                PushNotificationRegisterId = 48,
                Report = JobId,
                RiskRegisterOperationLogId = 50,
                SYS_CONFIG_OPERATION_LOG = GeneralId,
                TaskId = 65,
                TaskRuleId = 66,
                TenderId = 52,
                UserViewDefaultsId = 53,
                VIEW_CRITERIA = CriteriaID,
                VIEW_CRITERIA_SEQ_ID = CriteriaID,
                VIEW_HEADER_SEQ_ID = 56,
                VIEW_PUBLISH_ID = 57,
                ViewPublishId = VIEW_PUBLISH_ID,
                VIEW_USER_DEFAULTS = UserViewDefaultsId,
                WF_TEAM_MAIL_MAPPING_DTLS = NWFMailMapping,
                WRENCH_DRIVE_AFFECTIVITY_ID = DriveAffectivityId,
                WRENCH_DRIVE_PATH_LOG = DriveLogId,
                WRENCH_OTP = OTPId,
                WRENCH_OTP_DTL = OTPDetailsId,
                CUSTOM_UI_VIEW_PROPERTY_SET = PropertySetID,
                ID_CUST_UI_VIEW_LINK = CustomViewLinkId_CUI,
                CUSTOM_UI_VIEW_PROPERTY_SET_DTL = CustomViewPropertyDetailId_CUI,
                ContractorOperatioinLog = GeneralCOPId,
                RISK_OPERATION_LOG_ID = GeneralRiskRegisterId,
                RiskRegisterOperationLog = RiskRegisterOperationLogId,
                TENDER_OPERATION_LOG = TenderId,
                WrJmsOperationLog = JMSoperationId,
                WrRfiOperationLog = GeneralRFIId,
            }
            /// <summary>KeyFieldType values as the callers name them; spellings of one name are aliases.</summary>
            public enum KeyFieldType
            {
                PK = 1,
                PRIMARY = 2,
                Primary = PRIMARY,
            }
            /// <summary>LogArguementType values as the callers name them; spellings of one name are aliases.</summary>
            public enum LogArguementType
            {
                RiskActionRemark = 1,
            }
            /// <summary>MappingObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MappingObjectType
            {
                BILL_OF_QUANTITIES = 1,
            }
            /// <summary>ObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectType
            {
                ACTIVITY_DETAIL = 1,
                CRADLE_POINT_NET_LOGIN = 2,
                DEVICE_PROFILING_CONFIGURATION = 3,
                EMAIL_SERVER_CONFIGURATION_SETTING = 4,
                NET_DMS_SMTP_CONFIGURATION = 5,
                SMS_SERVER_CONFIGURATION_SETTING = 6,
                WRENCH_RESET_ADMIN_PASSWORD = 7,
                WRENCH_RESET_USER_PASSWORD = 8,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                // An RFI's conversations, attachments and recipients carry OPERATION_ID 0 for a new entry, 1 for a
                // change of a stored one and 2 for a removal (the RFI validators' literals); ManageRFIConversations reads them here.
                Insert = 0,
                Update = 1,
                Delete = 2,
            }
            /// <summary>Operator values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operator
            {
                BeginsWith = 1,
                BetweenValues = 2,
                Containing = Contains,
                Contains = 3,
                DoNothing = 4,
                Ending = ENDS_WITH,
                ENDS_WITH = 5,
                EndsWith = ENDS_WITH,
                Equal = 6,
                EQUALS = Equal,
                EqualTo = Equal,
                EXCLUDE = 8,
                EXISTS = 9,
                Fuzzy = 10,
                Greater = 11,
                GreaterOrEqual = 12,
                GREATER_THAN = Greater,
                GreaterThan = Greater,
                GREATER_THAN_OR_EQUALS = GreaterOrEqual,
                GreaterThanOrEqualTo = GreaterOrEqual,
                HasBeenBlank = 33,
                HasBeenChangedToAnyValue = 34,
                INCLUDE = 15,
                InGroup = INCLUDE,
                IsEqual = Equal,
                Less = 17,
                LessOrEqual = 18,
                LESS_THAN = Less,
                LessThan = Less,
                LESS_THAN_OR_EQUALS = LessOrEqual,
                LessThanOrEqualTo = LessOrEqual,
                LIKE = Contains,
                Like = Contains,
                NotBetweenValues = 22,
                NotContaining = NOT_LIKE,
                NotEqual = 23,
                NOT_EQUALS = NotEqual,
                NotEqualTo = NotEqual,
                NOT_EXISTS = 25,
                NotInGroup = EXCLUDE,
                NOT_LIKE = 26,
                NotLike = NOT_LIKE,
                Starting = BeginsWith,
                STARTS_WITH = BeginsWith,
                Wildcard = 28,
            }
            /// <summary>Operators values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operators
            {
                ConstantValue = 1,
                SQLStatement = 2,
                ValueIn = 3,
            }
            /// <summary>OTPObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum OTPObjectType
            {
                USER = 1,
            }
            /// <summary>Phases values as the callers name them; spellings of one name are aliases.</summary>
            public enum Phases
            {
            }
            /// <summary>Process values as the callers name them; spellings of one name are aliases.</summary>
            public enum Process
            {
                Save = 1,
                Send = 2,
            }
            /// <summary>ProcessStatuses values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProcessStatuses
            {
                APPROVED = 1,
            }
            /// <summary>PropertType values as the callers name them; spellings of one name are aliases.</summary>
            public enum PropertType
            {
                CUSTOM_PROPERTY = 1,
                CustomAttribute = 2,
            }
            /// <summary>PropertyType values as the callers name them; spellings of one name are aliases.</summary>
            public enum PropertyType
            {
                Team = 1,
                User = 2,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                GET_USER_DETAILS_BY_IDS = 1,
            }
            /// <summary>RuleType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RuleType
            {
                None = 0,
                PERSONAL_FOLDER = 1,
                PersonalFolder = PERSONAL_FOLDER,
                SIMPLE = 2,
                SQL = 3,
                SQLRule = 4,
                UI = 5,
            }
            /// <summary>ScheduleProcessActions values as the callers name them; spellings of one name are aliases.</summary>
            public enum ScheduleProcessActions
            {
                SUBMIT = 1,
            }
            /// <summary>SkipSecurity values as the callers name them; spellings of one name are aliases.</summary>
            public enum SkipSecurity
            {
                Skip = 1,
            }
            /// <summary>Triggers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Triggers
            {
            }
            /// <summary>UPDATE_STATUS values as the callers name them; spellings of one name are aliases.</summary>
            public enum UPDATE_STATUS
            {
                USED = 1,
            }
            /// <summary>UserInterface values as the callers name them; spellings of one name are aliases.</summary>
            public enum UserInterface
            {
            }
            /// <summary>UTILITIES_STORED_PROC values as the callers name them; spellings of one name are aliases.</summary>
            public enum UTILITIES_STORED_PROC
            {
                UTILS_DOC_UPDATE_INT_REV_NO = 1,
                UTILS_FILE_UPDATE_VAULT_DETAILS = 2,
            }
            /// <summary>ValidationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ValidationType
            {
                Skip = 1,
            }
            /// <summary>ViewAccessibility values as the callers name them; spellings of one name are aliases.</summary>
            public enum ViewAccessibility
            {
                Group = 1,
                PRIVATE_VIEW = 2,
                Self = 3,
                SYSTEM_DEFAULT = 4,
            }
            /// <summary>ViewType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ViewType
            {
                UTILITY_GRID_VIEW = CEnumerator.ViewTypes.UTILITY_GRID_VIEW,
                UTILITY_TABLE_SCHEMA = CEnumerator.ViewTypes.UTILITY_TABLE_SCHEMA,
            }
            /// <summary>ViewUsage values as the callers name them; spellings of one name are aliases.</summary>
            public enum ViewUsage
            {
                EXISTING_DOCUMENT = 1,
            }
            /// <summary>WrenchObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum WrenchObjectTypes
            {
                NCRQuality = 1,
                NCRSafety = 2,
            }

            /// <summary>
            /// The symbol or words of an operator as a rule is read out to users (e.g. "PRIORITY &gt;= 3");
            /// an operator with none here reads as its name.
            /// </summary>
            public static string OperatorSymbol(Operator eOperator)
            {
                switch (eOperator)
                {
                    case Operator.Equal: return "=";
                    case Operator.NotEqual: return "<>";
                    case Operator.Greater: return ">";
                    case Operator.GreaterOrEqual: return ">=";
                    case Operator.Less: return "<";
                    case Operator.LessOrEqual: return "<=";
                    case Operator.BeginsWith: return "starts with";
                    case Operator.EndsWith: return "ends with";
                    case Operator.Contains: return "contains";
                    case Operator.NotLike: return "does not contain";
                    case Operator.BetweenValues: return "between";
                    case Operator.NotBetweenValues: return "not between";
                    case Operator.INCLUDE: return "in";
                    case Operator.EXCLUDE: return "not in";
                    case Operator.HasBeenBlank: return "is blank";
                    case Operator.HasBeenChangedToAnyValue: return "is not blank";
                    default: return eOperator.ToString();
                }
            }
        }
    }
}
