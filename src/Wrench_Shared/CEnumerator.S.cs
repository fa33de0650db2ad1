using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Sales values as the callers name them; spellings of one name are aliases.</summary>
        public enum Sales
        {
            Sales_Register = 1,
        }

        /// <summary>Sales_Register values as the callers name them; spellings of one name are aliases.</summary>
        public enum Sales_Register
        {
            BidEnded = 1,
        }

        /// <summary>SchDBFields values as the callers name them; spellings of one name are aliases.</summary>
        public enum SchDBFields
        {
            LINK_TYPE = 1,
        }

        /// <summary>SchdProcessPriority values as the callers name them; spellings of one name are aliases.</summary>
        public enum SchdProcessPriority
        {
            ModerateImmediate = 1,
        }

        /// <summary>Schedule groups the enums below and the numbers callers read from it directly.</summary>
        public static class Schedule
        {
            public const int AlertMessageContents = 1;
            /// <summary>DistributionInterval values as the callers name them; spellings of one name are aliases.</summary>
            public enum DistributionInterval
            {
                // A project booking's DISTRIBUTION_INTERVAL, passed on as Task.BetaTimeInterval (MONTH 1, WEEK 0).
                SpecifyMonthEnds = 1,
                Uniformly = 0,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                iOPERN_TASK_UPDATE_TENDER_STATUS = 1,
            }
            /// <summary>SourceTarget values as the callers name them; spellings of one name are aliases.</summary>
            public enum SourceTarget
            {
                MSTEAM = 1,
            }
            /// <summary>TaskType values as the callers name them; spellings of one name are aliases.</summary>
            public enum TaskType
            {
                SCHEDULED_TASK_DOCCHANGERQST = 1,
            }
        }

        /// <summary>ScheduledProcesses values as the callers name them; spellings of one name are aliases.</summary>
        public enum ScheduledProcesses
        {
            PERCENT_COMPLETED = 1,
        }

        /// <summary>ScheduleRequestType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ScheduleRequestType
        {
            RepairCriticalPath = 1,
            RunEVM = 2,
        }

        /// <summary>ScheduleType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ScheduleType
        {
            TIMESHEET_REJECT = 1,
        }

        /// <summary>Scheduling values as the callers name them; spellings of one name are aliases.</summary>
        public enum Scheduling
        {
        }

        /// <summary>SCM values as the callers name them; spellings of one name are aliases.</summary>
        public enum SCM
        {
            SQL_SELECT_PAYMENT_TERM_BETA = 1,
        }

        /// <summary>Search groups the enums below and the numbers callers read from it directly.</summary>
        public static class Search
        {
            /// <summary>
            /// The SQL symbol of a search operator as the filter builders read it: "=" equals, "{}" a list of values,
            /// "IS NULL" empty, "NOT EXISTS", "NOT LIKE"; an operator with no symbol gives "" (the builders' default).
            /// </summary>
            public static string OperatorSymbol(Operator eOperator)
            {
                switch (eOperator)
                {
                    case Operator.oEquals: return "=";
                    case Operator.In:
                    case Operator.oMultipleValue: return "{}";
                    case Operator.Empty:
                    case Operator.IsEmpty: return "IS NULL";
                    case Operator.Does_Not_Exist: return "NOT EXISTS";
                    case Operator.DoesNotBeginWith: return "NOT LIKE";
                    default: return string.Empty;
                }
            }
            /// <summary>The SQL direction of a sort order ("ASC"/"DESC").</summary>
            public static string SortOrderType(SortOrder eSortOrder)
            {
                return eSortOrder == SortOrder.Descending ? "DESC" : "ASC";
            }
            /// <summary>
            /// DataType values as the callers name them; spellings of one name are aliases. The numbers are those the
            /// search filter builder reads from CRITERIA_DATA_TYPE: 0 and 2 numbers, 3 dates, any other (1) text.
            /// </summary>
            public enum DataType
            {
                DATE = 3,
                Date = DATE,
                DECIMAL = 2,
                Decimal = DECIMAL,
                INTEGER = 0,
                Numeric = INTEGER,
            }
            /// <summary>MakeFilterFor values as the callers name them; spellings of one name are aliases.</summary>
            public enum MakeFilterFor
            {
                CustomField = 1,
                CustomLov = 2,
                Listing = 3,
                ORACLE = 4,
                SearchEntry = 5,
                SQL_SERVER = 6,
                Standard = 7,
            }
            /// <summary>MessageCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageCodes
            {
                ERROR_GETTING_WF_RUN_STAGE_RESOURCE_LIST = 1,
                REQUEST_XML_DATACONTRACT_OBJECT_CANNOT_BE_EMPTY = 2,
            }
            /// <summary>MessageKeys values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageKeys
            {
                SGUI_1 = 1,
                SGUI_133 = 133,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                WFRunStageResourceList = 1,
            }
            /// <summary>Operator values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operator
            {
                DoesNotBeginWith = 1,
                Does_Not_Exist = 2,
                Empty = 3,
                In = 4,
                IsEmpty = 5,
                oEquals = 6,
                oMultipleValue = 7,
            }
            /// <summary>ProjectSearchType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProjectSearchType
            {
                Project = 1,
            }
            /// <summary>Properties groups the enums below.</summary>
            public static class Properties
            {
                /// <summary>LovType values as the callers name them; spellings of one name are aliases.</summary>
                public enum LovType
                {
                    Character = 1,
                }
            }
            /// <summary>QueryFragmentKeys values as the callers name them; spellings of one name are aliases.</summary>
            public enum QueryFragmentKeys
            {
                SGUI_108 = 108,
                SGUI_109 = 109,
                SGUI_112 = 112,
            }
            /// <summary>QueryJoins values as the callers name them; spellings of one name are aliases.</summary>
            public enum QueryJoins
            {
                CommonLOVColumn = 1,
                CommonLOV_JoinCondition = 2,
                JoinConditionforLovandMaster = 3,
                MeetingWhereClause = 4,
            }
            /// <summary>QueryMethodKeys values as the callers name them; spellings of one name are aliases.</summary>
            public enum QueryMethodKeys
            {
                SGUI_110 = 110,
                SGUI_111 = 111,
            }
            /// <summary>SearchableObject values as the callers name them; spellings of one name are aliases. CSearch.GetSearchCriteria casts a searchable object
            /// straight to Objects, so each object Objects also names takes its Objects number (a document 0, NONE -1).</summary>
            public enum SearchableObject
            {
                Action = 1,
                ALL_ITEMS = 2,
                COMMENT = (int)Objects.Comment,
                Correspondence = (int)Objects.CORRESPONDENCE,
                DISCIPLINE = 5,
                Discrepancy = 6,
                Distribution = (int)Objects.Distribution,
                DOCUMENT = (int)Objects.DOCUMENT,
                Document = DOCUMENT,
                E_Infotransmittal = 9,
                File = (int)Objects.FILE,
                Info_Notice = 11,
                LINK = (int)Objects.LINK,
                MATERIAL = 13,
                Meeting = (int)Objects.MEETING,
                Minutes = 15,
                NONE = (int)Objects.NONE,
                Order = (int)Objects.ORDER,
                Package = (int)Objects.PACKAGE,
                PART = (int)Objects.PART,
                Person = (int)Objects.PERSON,
                Project = (int)Objects.PROJECT,
                Registers = 21,
                RFI = (int)Objects.RFI,
                Risk = (int)Objects.RISK,
                RiskRegister = (int)Objects.RiskRegister,
                Submittal = (int)Objects.SUBMITTAL,
                Task = (int)Objects.TASK,
                TaskList = 27,
                TEAMCENTER_ITEM_SEARCH = 28,
                TRANSMITTAL = (int)Objects.TRANSMITTAL,
                Transmittal = TRANSMITTAL,
                USERDEFINED = 30,
                USER_MANAGEMENT = (int)Objects.USER_MGMT,
                VEHICLE = 32,
                VEHICLE_EQUIPMENT_NO = 33,
                WBS_TASK = (int)Objects.WBS_TASK,
                Wrench_Quality_Queries = 35,
                MailFolder = 36,
            }
            /// <summary>SearchableObjectSubType values as the callers name them; spellings of one name are aliases.</summary>
            public enum SearchableObjectSubType
            {
                ITEM_MASTER = 1,
            }
            /// <summary>SearchMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum SearchMode
            {
            }
            /// <summary>SearchResultMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum SearchResultMode
            {
                Count = 1,
                Results = 2,
                ResultsAndCount = 3,
            }
            /// <summary>SearchType values as the callers name them; spellings of one name are aliases.</summary>
            public enum SearchType
            {
                Advanced = 1,
                Association = 2,
                AuditTrail = 3,
                BRANCH_SEARCH = 4,
                Comment = 5,
                Direct = 6,
                KeywordSearchWithDocType = 7,
            }
            /// <summary>SortOrder values as the callers name them; spellings of one name are aliases.</summary>
            public enum SortOrder
            {
                Ascending = 1,
                Descending = 2,
            }
            /// <summary>UserInput values as the callers name them; spellings of one name are aliases.</summary>
            public enum UserInput
            {
                Date = 1,
                Numeric = 2,
                Text = 3,
                Year = 4,
            }
        }

        /// <summary>Search_Query_Index values as the callers name them; spellings of one name are aliases.</summary>
        public enum Search_Query_Index
        {
            QRY_SEARCH_PRSNL_CHILD = 1,
        }

        /// <summary>SEC groups the enums below.</summary>
        public static class SEC
        {
            /// <summary>InputColumns values as the callers name them; spellings of one name are aliases.</summary>
            public enum InputColumns
            {
                INPUT_ACCESS_DETAILS = 1,
                INPUT_CATCHBLOCK = 2,
                INPUT_NULLCHECK = 3,
                SECURITIES = 4,
            }
            /// <summary>ManageModuleSecurity values as the callers name them; spellings of one name are aliases.</summary>
            public enum ManageModuleSecurity
            {
                FATAL_ERROR = 1,
            }
            /// <summary>ManageModuleSecuritySQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum ManageModuleSecuritySQL
            {
                INSERT_HEADER = 1,
                INSERT_HEADER_ACL = 2,
                UPDATE_HEADER = 3,
                UPDATE_HEADER_ACL = 4,
            }
        }

        /// <summary>Security groups the enums below and the numbers callers read from it directly.</summary>
        public static class Security
        {
            public const int Create = 3;
            public const int GENO_KEY_NOT_FOUND = 8;
            public const int GetSecurityCondition = 9;
            public const int INPUT_DATASET_COUNT_MISMATCH = 10;
            public const int NoAccessOfStatusObsolete_TrKeyMarker = 11;
            public const int NoCopyAccessForStatus_TrKeyMarker = 12;
            public const int NoObjectsFoundForSecurityCheck_TrKeyMarker = 13;
            public const int NoPrintAccessForStatus_TrKeyMarker = 14;
            public const int NoViewAccessForStatus_TrKeyMarker = 15;
            public const int ORDER_ID_NOT_FOUND = 16;
            public const int PROPERTY_NOT_FOUND = 17;
            public const int SecurityAccessDeniedForStatus_TrKeyMarker = 19;
            public const int SECURITYMGR_ACTUALFINISHDATECANTBEEMPTY = 20;
            public const int SECURITYMGR_ACTUALFINISHDATECANTGREATERTODAY = 21;
            public const int SECURITYMGR_CANTUPDATEVALUEIFNORSWBS = 22;
            public const int SECURITYMGR_CHILDEVCANTBEGREATERTHANPARENT = 23;
            public const int SECURITYMGR_COMPLETIONPERCENTAGEMISMATCH = 24;
            public const int SECURITYMGR_COMPLETION_PER_RANGE = 25;
            public const int SECURITYMGR_DUPLICATERULENAME = 26;
            public const int SECURITYMGR_EARNEDVALUE_RANGE = 27;
            public const int SECURITYMGR_ERROR = 28;
            public const int SECURITYMGR_EXISTSPARENTID = 29;
            public const int SECURITYMGR_FINISHDATECANTGREATERENDDATERULE = 30;
            public const int SECURITYMGR_FINISHDATECANTLESSSTARTDATERULE = 31;
            public const int SECURITYMGR_FORECASTVALUEFORROOTRULEONLY = 32;
            public const int SECURITYMGR_FORECASTVALUE_RANGE = 33;
            public const int SECURITYMGR_FORECASTVALUE_RANGE_INTEGER = 34;
            public const int SECURITYMGR_MANDATORYCHECK = 35;
            public const int SECURITYMGR_NOACCESSTOCLOSERULE = 36;
            public const int SECURITYMGR_PARENTRULETYPENOTEXIST = 37;
            public const int SECURITYMGR_PROGRESSRULETYPECANTBEROOTWBS = 38;
            public const int SECURITYMGR_PROGRESSTYPECANTBEROOTWBSANDSTAGEGATE = 39;
            public const int SECURITYMGR_RULEACCESSBYUSER = 40;
            public const int SECURITYMGR_RULEEXISTS = 41;
            public const int SECURITYMGR_RULENAMECANNTOBEEMPTY = 42;
            public const int SECURITYMGR_RULENOTEXISTS = 43;
            public const int SECURITYMGR_RULESETTYPECANNOTBESIMPLE = 44;
            public const int SECURITYMGR_VALIDATE_EVENT_DATA = 45;
            public const int UpdateType = 47;
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                LogId = SEC_LOG_ID,
                SEC_GROUP_ID = SEC_OBJECT_DTL_ID,
                SEC_GROUP_PROPERTY_ID = 3,
                SecGroupPropertyId = SEC_GROUP_PROPERTY_ID,
                SEC_LOG_ID = 4,
                SEC_OBJECT_DTL_ID = 5,
                SecObjectDtlID = SEC_OBJECT_DTL_ID,
                SEC_OBJECT_MTS_DTL_ID = 6,
                SEC_USER_OBJECT_DTL_ID = 7,
                SEC_USER_PROPERTY_ID = 8,
                SecUserPropertyId = SEC_USER_PROPERTY_ID,
                SEC_USER_PROPERTY_OBJECT_DTL = SEC_USER_OBJECT_DTL_ID,
                SecUserPropertyObjectDtlId = SEC_USER_OBJECT_DTL_ID,
            }
            /// <summary>OperationMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum OperationMode
            {
                GROUP_WISE = 1,
                USER_GROUP_OBJECT_DTLWISE = 2,
                USER_GROUP_PROPERTYWISE = 3,
                USER_OBJECT_DTLWISE = 4,
                USER_PROPERTYWISE = 5,
                USER_WISE = 6,
            }
            /// <summary>PropertySecurityType values as the callers name them; spellings of one name are aliases.</summary>
            public enum PropertySecurityType
            {
                User = 1,
            }
        }

        /// <summary>SECURITY_GROUP_ID values as the callers name them; spellings of one name are aliases.</summary>
        public static class SECURITY_GROUP_ID
        {
            public const int SUBMITTAL = 1;
        }

        /// <summary>SecurityAccess values as the callers name them; spellings of one name are aliases.</summary>
        public enum SecurityAccess
        {
            Access = Allow,
            Accessed = Allow,
            AccessGranted = Allow,
            Accessible = Allow,
            AccessOK = Allow,
            AccessOk = AccessOK,
            Add = Allow,
            Adequate = Allow,
            ADMIN = Allow,
            ADMIN_AUTHENTICATED = Allow,
            ALLOW = 1,
            Allow = ALLOW,
            ALLOWACCESS = Allow,
            ALLOW_ACCESS = ALLOWACCESS,
            AllowChange = Allow,
            ALLOWED = Allow,
            Allowed = ALLOWED,
            AllowedAll = Allow,
            AllowedWithPermission = Allow,
            Approved = Allow,
            Authorised = Allow,
            AuthorizationOK = Allow,
            AUTHORIZED = Allow,
            Authorized = AUTHORIZED,
            Available = Allow,
            CAN_ACCESS = Allow,
            CanEdit = Allow,
            CanRead = Allow,
            CANT_ACCESS = Deny,
            CAN_UPDATE = Allow,
            ChpAll = Allow,
            Clear = Allow,
            DataSecurity = Allow,
            Default = Allow,
            DENIED = Deny,
            Denied = DENIED,
            Deny = 0,
            DenyAccess = Deny,
            Disabled = Deny,
            Discrepant = None,
            DOES_NOT_EXIST = None,
            eALLOWED = Allow,
            eAllowed = eALLOWED,
            Edit = Allow,
            eManage = Allow,
            ENABLED = Allow,
            Enabled = ENABLED,
            EVERYTHING = Allow,
            EXCLUDE = Deny,
            FAIL = Deny,
            FULL = Allow,
            Full = FULL,
            FullAccess = Allow,
            Full_Admin = Allow,
            g_NCS_SECURITY_ADMINISTRATOR = Allow,
            GRANT = Allow,
            Grant = GRANT,
            GrantAccess = Allow,
            GRANTED = Allow,
            Granted = GRANTED,
            HasAccess = Allow,
            hasAccess = HasAccess,
            HaveAccess = Allow,
            INCLUDE = Allow,
            InvalidAccess = Deny,
            Modify = Allow,
            nGranted = Allow,
            NOACCESS = Deny,
            NO_ACCESS = NOACCESS,
            NoAccess = NOACCESS,
            No_Access = NOACCESS,
            None = -1,
            NoSecurityProfileFound = None,
            NoSpecificDeny = Allow,
            NotApplicable = None,
            Null = None,
            OK = Allow,
            OKAY = Allow,
            Partial_Admin = None,
            PerformAccepted = Allow,
            PERMITTED = Allow,
            Permitted = PERMITTED,
            READ = Allow,
            Read = READ,
            READ_ACCESS = None,
            READ_ONLY = None,
            ReadOnly = READ_ONLY,
            ReadWrite = Allow,
            Restricted = Deny,
            RW = Allow,
            SecurityAccepted = Allow,
            SecurityAccess_Write = Allow,
            SUCCESS = Allow,
            Success = SUCCESS,
            Sucess = Allow,
            UNDEFINED = None,
            Unspecified = None,
            Update = Allow,
            UserHasAccess = Allow,
            VALID = Allow,
            Valid = VALID,
            View = None,
            ViewOnly = None,
            Write = Allow,
            WRITE_ACCESS = Allow,
            WriteOnly = Allow,
            xGranted = Allow,
            YES = Allow,
            Yes = YES,
            eAccessGranted = AccessGranted,
        }

        /// <summary>SecurityEunm values as the callers name them; spellings of one name are aliases.</summary>
        public enum SecurityEunm
        {
            Master = 1,
            Project = 2,
        }

        /// <summary>SecurityLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum SecurityLevel
        {
            Construct = GENEALOGY,
            EntireDocument = OBJECT,
            EntireNetwork = GENEALOGY,
            Folder = 4,
            GENEALOGY = 5,
            Genealogy = GENEALOGY,
            GenealogyRightLevel = GENEALOGY,
            GENO = GENEALOGY,
            HERITAGE = GENEALOGY,
            Master = 9,
            MODULE = 10,
            Module = MODULE,
            /// <summary>The genealogy level as GetSchemaGetSecurityDetails/GetSecurityDetails name it (their callers pass GENEALOGY).</summary>
            NC_SHELL_GENO_SECURITY = GENEALOGY,
            NC_SHELL_MASTER_SECURITY = 12,
            NC_SHELL_MODULE_SECURITY = 13,
            NC_SHELL_SECURITY = 14,
            NC_SHELL_WORKFLOW_SECURITY = 15,
            OBJECT = 16,
            Object = OBJECT,
            ORDER = 17,
            Order = ORDER,
            Org = 18,
            PROGRAMME = MODULE,
            PROJECT = MODULE,
            Project = PROJECT,
            Related = OBJECT,
            SD_PROJECTRISK = 22,
            SEC_APPLICATION = 23,
            SEC_GROUP = 24,
            SECTION = 25,
            SecurityByMaster = Master,
            SecurityByObject = Org,
            SEC_USER = 28,
            TASK = 29,
            User = Master,
            WorkBreakdownStructure = 31,
            WORKFLOW = 32,
            Workflow = WORKFLOW,
            WorkflowRoute = 33,
            WorkflowTeam = 34,
        }

        /// <summary>SecurityLevelObjectType values as the callers name them; spellings of one name are aliases.</summary>
        public enum SecurityLevelObjectType
        {
            WRENCH_DOCUMENT = (int)Objects.DOCUMENT,
            WRENCH_PART = (int)Objects.PART,
            WRENCH_PRODUCT = (int)Objects.PRODUCTSTRUCTURE,
            WRENCH_PROJECT = (int)Objects.PROJECT,
            WRENCH_TASK = (int)Objects.TASK,
        }

        /// <summary>SecurityManager groups the enums below.</summary>
        public static class SecurityManager
        {
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                REGISTRATION_PASSWORD_MANDATORY = 1,
            }
        }

        /// <summary>SecurityResult values as the callers name them; spellings of one name are aliases.</summary>
        public enum SecurityResult
        {
        }

        /// <summary>ServerMsgType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ServerMsgType
        {
            CreateMailSchemaErr = 1,
            EmptyInputStructure = 2,
            EmptyMailList = 3,
        }

        /// <summary>ServerSql values as the callers name them; spellings of one name are aliases.</summary>
        public enum ServerSql
        {
            GetServerList = 1,
        }

        /// <summary>ServerType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ServerType
        {
            Local_Ver4_6 = 1,
            Satellite = 2,
            SatelliteServer = 3,
            VIRTUAL = 4,
            WrenchENT_SatelliteServer = 5,
        }

        /// <summary>ServerTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ServerTypes
        {
            External = 1,
        }

        /// <summary>ServiceOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum ServiceOperation
        {
        }

        /// <summary>Session groups the enums below.</summary>
        public static class Session
        {
            /// <summary>OnDemandPdf values as the callers name them; spellings of one name are aliases.</summary>
            public enum OnDemandPdf
            {
                RECORD = 1,
            }
        }

        /// <summary>SettingADFType values as the callers name them; spellings of one name are aliases.</summary>
        public enum SettingADFType
        {
            Text = 1,
        }

        /// <summary>SettingLinkBasedOn values as the callers name them; spellings of one name are aliases.</summary>
        public enum SettingLinkBasedOn
        {
            AreaCode = 1,
            ClientDocNo = 2,
            DocumentAndSheet = 3,
            DocumentNo = 4,
            OtherDataField = 5,
            VendorDocNo = 6,
        }

        /// <summary>Settings groups the enums below.</summary>
        public static class Settings
        {
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                LookupConfigFields = 1,
            }
        }

        /// <summary>Severity values as the callers name them; spellings of one name are aliases.</summary>
        public enum Severity
        {
            Error = 1,
            High = 2,
            Medium = 3,
            Severe = 4,
        }

        /// <summary>SeverityLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum SeverityLevel
        {
            SL1 = 1,
        }

        /// <summary>SeverityLevels values as the callers name them; spellings of one name are aliases.</summary>
        public enum SeverityLevels
        {
            ERROR = 1,
        }

        /// <summary>Shared values as the callers name them; spellings of one name are aliases.</summary>
        public enum Shared
        {
            GetDrawing = 1,
        }

        /// <summary>SharedStandardMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum SharedStandardMessages
        {
            INVALID_RECORD = 1,
            NOT_SET = 2,
            SYSTEM_ERROR = 3,
        }

        /// <summary>Name of the input sheet of email addresses to add.</summary>
        public const string SHEET_INPUT_ADD_EMAIL_ADDRESS = "INPUT_ADD_EMAIL_ADDRESS";

        /// <summary>Name of the main sheet of the input.</summary>
        public const string SHEET_INPUT_MAIN = "INPUT_MAIN";

        /// <summary>Name of the input sheet of email addresses to remove.</summary>
        public const string SHEET_INPUT_REMOVE_EMAIL_ADDRESS = "INPUT_REMOVE_EMAIL_ADDRESS";

        /// <summary>Name of the input sheet of email addresses to update.</summary>
        public const string SHEET_INPUT_UPDATE_EMAIL_ADDRESS = "INPUT_UPDATE_EMAIL_ADDRESS";

        /// <summary>SheetMetal values as the callers name them; spellings of one name are aliases.</summary>
        public enum SheetMetal
        {
            GetSheetMetalDetails = 1,
        }

        /// <summary>ShortMessage groups the enums below.</summary>
        public static class ShortMessage
        {
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                TEMPLATE_ID = 1,
                TEMPLATE_OPERATION_ID = 2,
            }
            /// <summary>SmsOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum SmsOperations
            {
                APPROVE = 2,
                INITIATION = 1,
            }
            /// <summary>Message bank numbers of the SMS module (Messages/SMS.txt).</summary>
            public enum SMSMessages
            {
                GENERAL_EXCP = 1,
                VALIDATION_EXCP = 2,
                EMPTY_INPUT = 3,
                NO_PARAM = 4,
                EMPTY_PROVIDER_DETAILS = 5,
                DATA_CONSTRAINT_INVALID = 6,
            }
            /// <summary>SQL bank numbers of the SMS module (Bank/SMS.sql).</summary>
            public enum SMSSQLs
            {
                SMS_SELECT_CONFIG = 1,
                SMS_SELECT_SMS_PROVIDERS = 2,
                SMS_SELECT_SMS_PROVIDER_DETAILS = 3,
                SMS_SELECT_SMS_TEMPLATES = 4,
                SMS_SELECT_SMS_TEMPLATES_OPERATION = 5,
                SMS_UPDATE_CONFIG = 6,
                SMS_UPDATE_PROVIDER = 7,
                SMS_UPDATE_SMS_TEMPLATES_MASTER = 8,
                SMS_DELETE_SMS_TEMPLATE_MASTER = 9,
            }
            /// <summary>What a request row of an SMS template does (its OPERATION_ID).</summary>
            public enum MANAGE_OPERATIONS
            {
                INSERT = 1,
                UPDATE = 2,
                REPLACETEMPLATE = 3,
            }
        }

        /// <summary>SingleNumeric values as the callers name them; spellings of one name are aliases.</summary>
        public enum SingleNumeric
        {
            NUM_NINETEEN_EFORMS = 1,
            NUM_ONE_WBS_TASKS = 2,
            NUM_SEVENTYTHREE_RISKS = 3,
            NUM_THIRTEEN_ALERTS = 4,
            NUM_TWENTYFOUR_SHORTCUT = 5,
            NUM_TWENTYONE_MEETINGS = 6,
        }

        /// <summary>SMS values as the callers name them; spellings of one name are aliases.</summary>
        public enum SMS
        {
        }

        /// <summary>SMSOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum SMSOperation
        {
            MFA_OTP = 1,
        }

        /// <summary>SnagList groups the enums below.</summary>
        public static class SnagList
        {
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                UserPasswordEMail = 1,
                SnagMail = 2,
                AssignSnagMail = 3,
                UpdateSnagMail = 4,
                SnagMailToUser = 5,
                AssignSnagToLC = 6,
                UpdateSnagToLC = 7,
                SnagMailToConstructor = 8,
                AssignSnagToCT = 9,
                UpdateSnagToCT = 10,
                MovetoRouteMap = 11,
                Submit = 12,
                Accept = 13,
                Approve = 14,
                Finalise = 15,
                ReRouteSnag = 16,
                MarkasLinked = 17,
                CustomerReject = 18,
            }
            /// <summary>NotificationActionee values as the callers name them; spellings of one name are aliases.</summary>
            public enum NotificationActionee
            {
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                AddEdit = 1,
                AllowedToReAssignSnagToAppropriatePerson = 2,
                CREATE = 3,
                DIRECT_ACCESS = 4,
                Full = 5,
                NONE = 0,
                OBJECT_LEVEL = 6,
                R = 7,
                SNAGLIST_SAVE = CREATE,
                SnagListView = 9,
                xModify = 10,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                xSNGCheckIfAnyOtherUserActiveOnSnagGroup = 1,
                xSNGCheckIfAnyOtherUserActiveOnSnagGroupClosure = 2,
                xSNGCheckIfAnyOtherUserActiveOnSnagGroupNoti = 3,
            }
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>SnagStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum SnagStatus
        {
            New = 1,
            Open = 2,
            InQA = 3,
            Resolved = 4,
            Closed = 5,
            Due = 6,
        }
    }

    public partial class CEnumerator
    {

        /// <summary>Source values as the callers name them; spellings of one name are aliases.</summary>
        public enum Source
        {
            Cc = 1,
            In = 2,
            Out = 3,
            Via = 4,
        }

        /// <summary>SourceInputMethod values as the callers name them; spellings of one name are aliases.</summary>
        public enum SourceInputMethod
        {
        }

        /// <summary>Sourcing values as the callers name them; spellings of one name are aliases.</summary>
        /// <summary>Queries of the MASTERDATA bank that UpdateGenealogy runs, numbered after MasterData's queries of the same bank and caller.</summary>
        public enum Sourcing
        {
            MARK_GENO_FOR_DATA_RECALC = 4,
            UPDATE_GENO = 5,
        }

        /// <summary>Specialisation groups the enums below.</summary>
        public static class Specialisation
        {
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                ALLOWANCES = 1,
                BILL_OF_QUANTITY = 2,
                EDIT_REDUCTION = 3,
                INCIDENTAL_WORKS = 4,
                REPORTS = 5,
                VALUE_ADDED_ADJUSTMENTS = 6,
            }
        }

        /// <summary>SpecialValues values as the callers name them; spellings of one name are aliases.</summary>
        public enum SpecialValues
        {
            NotSet = -1,
        }

        /// <summary>SPTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum SPTypes
        {
            NCR_GET_NCRHDR = 1,
            NCR_GET_NCR_IMAGE_BULK = 2,
            NCR_REMOVE_NCR_CLOSUREUSERS = 3,
            NCR_REMOVE_NCRDOCUMENT = 4,
            NCR_REMOVE_NCRFIL = 5,
            NCR_REMOVE_NCRIMAGE = 6,
            NCR_REMOVE_NCR_NOTIFICATIONUSERS = 7,
            NCR_REMOVE_NCR_RESUSERS = 8,
            NCR_REMOVE_TASK = 9,
            NCR_UPDATE_NCRHDR = 10,
            NCR_UPDATE_NCRIMAGE = 11,
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>SQL groups the enums below and the numbers callers read from it directly.</summary>
        public static class SQL
        {
            public const int active_char_list = 1;
            public const int COMMON_GET_CHAR_LIST = 2;
            public const int COMMON_SQLS_HOL_PRJENQ_DATA = 3;
            public const int DeleteRFIObjects = 4;
            public const int DeleteRFIRecipients = 5;
            public const int DeleteRFIReferences = 6;
            public const int doc_by_file_id = 7;
            public const int FILTER_STR_FOR_PRO = 8;
            public const int FLT_GET_SEARCH_BRANCH_IN_CLAUSE = 9;
            public const int FLT_GET_SEARCH_DISPLAY_DETAILS = 10;
            public const int FLT_GET_SEARCH_OBJECT_IN_CLAUSE = 11;
            public const int GET_BUDGET_CASHFLOW = 12;
            public const int GET_DOC_RELATED_ATTRIBUTES = 13;
            public const int GET_DOC_VERSION_FOR_MIN_AND_MAX_VR = 14;
            public const int GET_GROUPS_DETAILS_COUNT = 15;
            public const int GetIndustryMaster = 16;
            public const int GET_LOG_SELECTED_CRITERIA = 17;
            public const int GET_NOTIFICATIONS_ACTIONEE_PRO = 18;
            public const int GET_NOTIFICATIONS_ACTIONEE_PRO_DOC = 19;
            public const int GET_NOTIFICATIONS_ACTIONEE_TYPE = 20;
            public const int GET_NOTIFICATIONS_CONFIG_DETAILS = 21;
            public const int GET_NOTIFICATIONS_EXTERNAL_USER = 22;
            public const int GET_NOTIFICATIONS_GROUP = 23;
            public const int GET_NOTIFICATIONS_SYS_CONFIG_DETAILS = 24;
            public const int GET_NOTIFICATIONS_SYSTEM_ACTIONEE_TYPE = 25;
            public const int GET_NOTIFICATIONS_SYSTEM_USER = 26;
            public const int GET_NOTIFICATIONS_TRIGGERING_CENTRALIZED_TYPE_FILTER_STR = 27;
            public const int GET_NOTIFICATIONS_USER = 28;
            public const int GET_PROJ_SECURITY_CONDITION_BASED_ON_USER = 29;
            public const int GetQualificationMaster = 30;
            public const int GET_SNAG_LIST_FOR_EXTERNAL_USER = 31;
            public const int GET_SNAG_LIST_FOR_INTERNAL_USER = 32;
            public const int GET_SNAG_LIST_FOR_NORMAL_USER = 33;
            public const int GetTemplateMasterPropertyLov = 34;
            public const int GetTemplatePropertiesByRegistration = 35;
            public const int GET_TRANS_FOLDER_FULL_PATH = 36;
            public const int GET_TRANS_INCOMING_DEFAULT_LOV_FORMAT = 37;
            public const int GET_TRANS_INCOMING_DESC_WITH_VAL = 38;
            public const int GET_TRANS_INCOMING_DOC_CUST_PROPERTY_LOV_VALUES = 39;
            public const int GET_TRANS_INCOMING_DOC_RELATED_ATTRIBUTES = 40;
            public const int GET_TRANS_INCOMING_VAL_WITH_DESC = 41;
            public const int GET_TRANS_SUPPLEMENT_DOC_CUST_PROPERTY_LOV_VALUES = 42;
            public const int GET_TRANS_SUPPLEMENT_DOC_RELATED_ATTRIBUTES = 43;
            public const int GET_USER_DETAILS_COUNT = 44;
            public const int GET_VOWD_RECEIVABLE_CASH_FLOW_DETAILS = 45;
            public const int get_workspace = 46;
            public const int get_workspace_my = 47;
            public const int Length = 48;
            public const int my_actions_count = 49;
            public const int REMOVE_APP_STATUS_CODE = 50;
            public const int RemoveGenoAgeingDays = 51;
            public const int RFI_CHECK_DUPLICATE_USERGROUPS = 52;
            public const int RFI_CHECK_USERGROUPS = 53;
            public const int sent_messages_count = 54;
            public const int SYS_GET_TABLE_COLS_AND_PREF = 55;
            public const int unread_count = 56;
            public const int UPDATE_APP_STATUS_CODE = 57;
            public const int UpdateGenoAgeingDays = 58;
            public const int UPDATE_PREV_APPSTATUSCODEALG = 59;
            public const int UPDATE_PROJECT_CUSTOMER = 60;
            public const int UPDT_TRANS_APP_STAT_CODES = 61;
            public const int workspace_count = 62;
            public const int workspace_my_count = 63;
            public const int WRENCH_XCHANGE_DELETE_PROPERTY_MAP_BY_ID = 64;
            public const int WRENCH_XCHANGE_DELETE_PROPERTY_MAP_DTL_BY_ID = 65;
            public const int WRENCH_XCHANGE_UPDATE_PROPERTY_MAP_BY_ID = 66;
            public const int xref_doc_by_doc_id_rev_id = 67;
            public const int xref_doc_by_ext_file_name = 68;
            public const int xref_doc_by_ext_file_name_order_id = 69;
            /// <summary>BizLogic values as the callers name them; spellings of one name are aliases.</summary>
            public enum BizLogic
            {
                GetNextId = 1,
            }
            /// <summary>BL groups the enums below.</summary>
            public static class BL
            {
                /// <summary>TS values as the callers name them; spellings of one name are aliases.</summary>
                public enum TS
                {
                    TaskActionItems = 1,
                }
            }
            /// <summary>ChangeManagement values as the callers name them; spellings of one name are aliases.</summary>
            public enum ChangeManagement
            {
                DELETE_CR_HEADER = 1,
                DELETE_CR_IMPACT = 2,
                UPDATE_CR_STATUS = 3,
            }
            /// <summary>COR values as the callers name them; spellings of one name are aliases.</summary>
            public enum COR
            {
                GetRequestForInformationType = 1,
            }
            /// <summary>Core values as the callers name them; spellings of one name are aliases. Numbered after
            /// SQL.ChangeManagement: CChangeManagement.RejectCR reads both in module CORE.</summary>
            public enum Core
            {
                GET_ACTIVE_CR_FOR_OBJECT = 4,
                GET_AUTO_CN_ALLOWED = 5,
                GET_BOM_STATUS = 6,
                GET_DOC_STATUS_UPLOAD_STATUS = 7,
                GET_PART_STATUS = 8,
            }
            /// <summary>FIN values as the callers name them; spellings of one name are aliases.</summary>
            public enum FIN
            {
                GetCostCodeList = 1,
            }
            /// <summary>JointMeasurementSheetRead values as the callers name them; spellings of one name are aliases.</summary>
            public enum JointMeasurementSheetRead
            {
                GetBOQSummary = 1,
                GetCommitmentSummary = 2,
                GetDetails = 3,
                Read_MatchNotFound = 4,
                Read_NullRequest = 5,
                Read_Prog = 6,
            }
            /// <summary>ManageWorkBreakdownStructure values as the callers name them; spellings of one name are aliases.</summary>
            public enum ManageWorkBreakdownStructure
            {
                GET_BOQ_DTL = 1,
                GetCurrentTaskRevision = 2,
                GET_DEFECT_DTL = 3,
                GET_DEFECT_USER_CURRENT_RESPONSIBILITY_DTL = 4,
                GetDeletedTaskDetails = 5,
                GET_TENDER_DTL = 6,
                GET_TIMESHEET_INFO = 7,
            }
            /// <summary>ORDSEC values as the callers name them; spellings of one name are aliases.</summary>
            public enum ORDSEC
            {
                RemoveSecurityGroupProperty_Hdr = 1,
                RemoveSecurityGroupProperty_Tran = 2,
                RemoveSecurityUserGroup_Hdr = 3,
                RemoveSecurityUserGroup_Tran = 4,
            }
            /// <summary>PaymentCertificate_Read values as the callers name them; spellings of one name are aliases.</summary>
            public enum PaymentCertificate_Read
            {
                Read_NullFilter = 1,
            }
            /// <summary>PersonalFolder values as the callers name them; spellings of one name are aliases.</summary>
            public enum PersonalFolder
            {
                UNCHILD_FILE = 1,
                UNCHILD_FOLDER = 2,
                UNCHILD_PROJECT = 3,
                UNCHILD_PROJECT_HITCOUNT = 4,
                UNCHILD_PROJECT_PLACEHOLDER = 5,
            }
            /// <summary>Project values as the callers name them; spellings of one name are aliases.</summary>
            public enum Project
            {
                GetProjectDetails = 30202,
            }
            /// <summary>SCD values as the callers name them; spellings of one name are aliases.</summary>
            public enum SCD
            {
                GetWBSObjective = 1,
            }
            /// <summary>SEC values as the callers name them; spellings of one name are aliases.</summary>
            public enum SEC
            {
                Account_Manager_By_Geno = 1,
                Account_Manager_By_Geno_New = 2,
                Production_QA_By_Geno = 3,
                Production_QA_By_Geno_Order = 4,
            }
            /// <summary>SYS values as the callers name them; spellings of one name are aliases.</summary>
            public enum SYS
            {
                Parent_Genealogy_Order_Display = 1,
                Wrench_Drive_Header = 2,
            }
            /// <summary>TimeSheet values as the callers name them; spellings of one name are aliases.</summary>
            public enum TimeSheet
            {
                CalendarYear = 1,
                CheckMultiSelection = 2,
                Config = 3,
                GetCalendarId = 4,
                GetTimeSheetDetails = 5,
                GetTLEnterDate = 6,
                LastCountMonth = 7,
                LastCountMonthWeek = 8,
                LastCountWeek = 9,
                LastCountYearWeek = 10,
                MaxMonthWeek = 11,
            }
            /// <summary>User values as the callers name them; spellings of one name are aliases.</summary>
            public enum User
            {
                GetUserData = 1,
            }
            /// <summary>UTL values as the callers name them; spellings of one name are aliases.</summary>
            public enum UTL
            {
                System_Option_Code = 1,
            }
        }
    }

    public partial class CEnumerator
    {

        /// <summary>Sql values as the callers name them; spellings of one name are aliases.</summary>
        public enum Sql
        {
            GetCOCTotalQtyForCommitmentItem = 1,
            GetCOCTotalQtyForJOItem = 2,
            GetCOPInfo = 3,
            GetCOPItems = 4,
            GetJMSItemForCommitmentItem = 5,
            GetJOCInvoiceAmount = 6,
            GetJOCInvoiceCOAmount = 7,
            GetJOCInvoicesCompletetyPaid = 8,
            GetWorkCompletedDateFormat = 9,
            GetWorkCompletedQtyCheck = 10,
        }

        /// <summary>SQL_INSERTS values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQL_INSERTS
        {
            USER_RECENT_PASSWORD = 1,
        }

        /// <summary>SQL_Statements values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQL_Statements
        {
            SEL_ACTION_OF_MINUTES = 30183,
            SEL_ATTENDANCEID = 30184,
            SEL_MINUTES = 9,
            SEL_MINUTE_STATUS_TRACK_BEFORE_HOLD = 4,
            UPD_MINUTES_STATUS_MEETING_HELD = 5,
            UPD_MINUTES_STATUS_UPDATE_HISTORY_MINUTE_HELD = 30185,
        }

        /// <summary>SQLAction values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLAction
        {
            InsCriteriaAssocInfo = 1,
            InsCriteriaDetailsBACodes = 2,
            UPDATE_FILE_REPLICA_HIT_COUNT = 9,
            UpdCriteriaInfo = 4,
        }

        /// <summary>SQLBank groups the enums below and the numbers callers read from it directly.</summary>
        public class SQLBank : SQLBankBase
        {
            public const int DEP_GET_TASKS_FOR_REFRESH = 1;
            public const int DEP_UPDATE_ORDER_B = 2;
            public const int DEP_WBS_ACTIVITY_TO_REFRESH = 3;
            public const int DEP_WBS_MILESTONELATE_TO_REFRESH = 4;
            public const int DEP_WBS_MILESTONE_TO_REFRESH = 5;
            public const int DEP_WBS_TASK_TO_REFRESH = 6;
            public const int GET_CONFIGURATION_INFO = 7;
            public const int PACKAGE_ORIGIN = 8;
            public const int SEC_DELETE_LAST_MODIFIED_WBS_ON = 9;
            public const int SEC_UPDATE_LAST_WBS_MODIFIED_ON = 28;
            public const int SEC_UPDATE_LAST_WBS_MODIFIED_ON_FOR_RULE = 11;
            public const int SEC_UPDATE_WBS_FLAT_LAST_ERROR = 30006;
            public const int SEC_UPDATE_WBS_FLAT_LAST_MUTEX = 13;
            public const int SEC_UPDATE_WBS_LAST_ERROR = 14;
            public const int SEC_UPDATE_WBS_LAST_MUTEX = 30007;
            public const int SEC_UPDATE_WBS_MUTEX = 30008;
            public const int SEC_VERIFY_WBS_MODIFIED_BY_RULE = 17;
            public const int SELECT_DOC_INFO_BASIC = 18;
            public const int SELECT_OBJ_PROPERTIES_INHERITS = 19;
            public const int WBS_GetFieldsinWBSTaskRules = 20;
            public const int WBS_GetTaskRulesList = 21;
            /// <summary>BizLogic values as the callers name them; spellings of one name are aliases.</summary>
            public enum BizLogic
            {
                CheckOutDocument = 30161,
                GetFileOriginDetails = 30162,
                IsUserRevisionExits = 9,
            }
            /// <summary>LINK values as the callers name them; spellings of one name are aliases.</summary>
            public enum LINK
            {
                Q_GET_LINK = 1,
                Q_LINK_ACCESS_DETAILS = 2,
                Q_LINK_DIST_OPTIONS = 3,
                Q_LINK_LIST = 4,
                Q_LINK_OBJECTS = 5,
                Q_RESTRICTED_LINK = 6,
            }
            /// <summary>SQLDB values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLDB
            {
                DBError = 1,
            }
            /// <summary>Tender values as the callers name them; spellings of one name are aliases.</summary>
            public enum Tender
            {
                SELECT_TENDER_BID_DETAILS_FOR_TENDER_ID = 1,
                SELECT_VENDOR_REV_BID_LIST = 2,
            }
            /// <summary>Utility values as the callers name them; spellings of one name are aliases.</summary>
            public enum Utility
            {
                ObjectCheckListTriggerUsers = 1,
            }
            /// <summary>WorkFlow values as the callers name them; spellings of one name are aliases.</summary>
            public enum WorkFlow
            {
                GetMessageContent = 1,
                UpdateRunRoutingHistory = 2,
                UpdateWFRunRoutingHistoryRefCnt = 3,
                UpdateWFRunRoutingRefCnt = 4,
            }
            /// <summary>Checklist (SQL bank numbers of CHECKLIST) values as the callers name them; spellings of one name are aliases.</summary>
            public enum Checklist
            {
                CHECK_SQL_CONSTRAINT_BY_CONTRACT = 1,
                CHECK_SQL_CONSTRAINT_BY_SCALE_MASTER = 2,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                GetResourceLoadingListExport = 30163,
                TB_GetResourceLoadingDetails = 30164,
                TB_GetResourceLoadingDistribution = 9,
            }
            /// <summary>DOC_INFO: the documents table and the columns read from it.</summary>
            public static class DOC_INFO
            {
                public const string tbl = "DOC_INFO";
                /// <summary>Its columns.</summary>
                public static class flds
                {
                    public const string AREACODE_ID = "AREACODE_ID";
                    public const string DOC_WF_TEAM_ID = "DOC_WF_TEAM_ID";
                    public const string GENO_KEY = "GENO_KEY";
                    public const string INT_REV_NO = "INT_REV_NO";
                    public const string ORDER_ID = "ORDER_ID";
                    public const string SYSTEM_ID = "SYSTEM_ID";
                }
            }
            /// <summary>ORDER_AREA: the area codes of an order.</summary>
            public static class ORDER_AREA
            {
                public const string tbl = "ORDER_AREA";
                /// <summary>Its columns.</summary>
                public static class flds
                {
                    public const string FILTER_TASK_RES_AREA = "FILTER_TASK_RES_AREA";
                }
            }
            /// <summary>ORDER_SYSTEM: the systems of an order.</summary>
            public static class ORDER_SYSTEM
            {
                public const string tbl = "ORDER_SYSTEM";
                /// <summary>Its columns.</summary>
                public static class flds
                {
                    public const string FILTER_TASK_RES_SYSTEM = "FILTER_TASK_RES_SYSTEM";
                }
            }
            /// <summary>ORDER_SETTINGS: the settings of an order.</summary>
            public static class ORDER_SETTINGS
            {
                public const string tbl = "ORDER_SETTINGS";
                /// <summary>Its columns.</summary>
                public static class flds
                {
                    public const string RETAIN_WF_RES_ON_REV = "RETAIN_WF_RES_ON_REV";
                }
            }
            /// <summary>PART_MASTER: the parts table.</summary>
            public static class PART_MASTER
            {
                public const string tbl = "PART_MASTER";
                /// <summary>Its columns.</summary>
                public static class flds
                {
                    public const string WORK_FLOW_TEAM_ID = "WORK_FLOW_TEAM_ID";
                }
            }
            /// <summary>WBS_DETAILS: the tasks table.</summary>
            public static class WBS_DETAILS
            {
                public const string tbl = "WBS_DETAILS";
                /// <summary>Its columns.</summary>
                public static class flds
                {
                    public const string TASK_ID = "TASK_ID";
                    public const string TASK_REVNO = "TASK_REVNO";
                    public const string WF_TEAM_ID = "WF_TEAM_ID";
                }
            }
            /// <summary>WF_MODULE_MANGER: the workflow teams allowed per module.</summary>
            public static class WF_MODULE_MANGER
            {
                public const string tbl = "WF_MODULE_MANGER";
                /// <summary>Its columns.</summary>
                public static class flds
                {
                    public const string MODULE_ID = "MODULE_ID";
                    public const string WF_TEAM_ID = "WF_TEAM_ID";
                }
            }
            /// <summary>WF_TEAM_MST: the workflow teams.</summary>
            public static class WF_TEAM_MST
            {
                public const string tbl = "WF_TEAM_MST";
                /// <summary>Its columns.</summary>
                public static class flds
                {
                    public const string STATUS = "STATUS";
                }
            }
            /// <summary>WF_RUN: the workflow runs (columns in WF_RUN_flds).</summary>
            public static class WF_RUN
            {
                public const string tbl = "WF_RUN";
            }
            /// <summary>WF_RUN_STAGE_STATUS: the stage status of a run (columns in WF_RUN_STAGE_STATUS_flds).</summary>
            public static class WF_RUN_STAGE_STATUS
            {
                public const string tbl = "WF_RUN_STAGE_STATUS";
            }
            /// <summary>CAD_LIT_PART_LINK: the part links.</summary>
            public static class CAD_LIT_PART_LINK
            {
                public const string tbl = "CAD_LIT_PART_LINK";
                /// <summary>Its columns.</summary>
                public static class flds
                {
                    public const string PART_ID = "PART_ID";
                }
            }
            /// <summary>CFG_TASK_TYPE: the task types.</summary>
            public static class CFG_TASK_TYPE
            {
                public const string tbl = "CFG_TASK_TYPE";
                /// <summary>Its columns.</summary>
                public static class fld
                {
                    public const string ORDER_ID = "ORDER_ID";
                }
            }
            /// <summary>WBS_ORDER_SYS_LINK: the systems linked to a task.</summary>
            public static class WBS_ORDER_SYS_LINK
            {
                public const string tbl = "WBS_ORDER_SYS_LINK";
                /// <summary>Its columns.</summary>
                public static class fld
                {
                    public const string SYSTEM_ID = "SYSTEM_ID";
                }
            }
            /// <summary>WBS_TYPICAL: the typical tasks.</summary>
            public static class WBS_TYPICAL
            {
                public const string tbl = "WBS_TYPICAL";
                /// <summary>Its columns.</summary>
                public static class flds
                {
                    public const string DOC_GENO_KEY = "DOC_GENO_KEY";
                }
            }
            /// <summary>USP_Params: the key columns filtered on.</summary>
            public static class USP_Params
            {
                public const string ORD_AREA_ID = "ORD_AREA_ID";
                public const string ORD_SYS_ID = "ORD_SYS_ID";
                public const string ORDER_ID = "ORDER_ID";
            }
            /// <summary>WF_RUN_flds: the columns of WF_RUN.</summary>
            public static class WF_RUN_flds
            {
                public const string OBJECT_ID = "OBJECT_ID";
                public const string OBJECT_TYPE = "OBJECT_TYPE";
                public const string RUN_ID = "RUN_ID";
                public const string STATUS = "STATUS";
                public const string WF_TEAM_ID = "WF_TEAM_ID";
            }
            /// <summary>WF_RUN_STAGE_STATUS_flds: the columns of WF_RUN_STAGE_STATUS.</summary>
            public static class WF_RUN_STAGE_STATUS_flds
            {
                public const string HELD_BY = "HELD_BY";
                public const string ROUTING_ID = "ROUTING_ID";
                public const string RUN_ID = "RUN_ID";
            }
            /// <summary>WF_TEAM_MST_flds: the key column of WF_TEAM_MST.</summary>
            public static class WF_TEAM_MST_flds
            {
                public const string WF_TEAM_ID = "WF_TEAM_ID";
            }
        }

        /// <summary>SQLBankRequest values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLBankRequest
        {
            GET_BASIC_WKSPC_BADGE_COUNT = 1,
            GET_FLDS_FROM_MC_TABL = 2,
            ID_GETTASKS_FORWF = 3,
            ID_GETTASKS_TOTALCOUNT = 4,
            ID_ISSUE_TASK = 5,
            ID_ISSUETASK_GETDOCUMENTS_FORTASK = 6,
            ID_SETWARNINGFORTASK = 7,
        }

        /// <summary>SQLBankTags values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLBankTags
        {
            BT_CMN_EN_164 = 1,
            BT_CMN_EN_67 = 2,
            BT_CMN_IN_35 = 3,
            BT_CMN_IN_94 = 4,
            BT_PM_IN_38 = 5,
        }

        /// <summary>SQLBiz values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLBiz
        {
            ORDER_REPLICA_SERVER_CONFIG_DELETE = 30165,
            ORDER_VIEW_RESOURCES = 30166,
            ORDER_VIEW_RESOURCES_DELETE = 9,
        }

        /// <summary>SQLBundle values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLBundle
        {
            MarkBundleDocDeleted = 1,
        }

        /// <summary>SQLChecklist values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLChecklist
        {
            DeleteRevisionChecklist = 1,
            DeleteRevisionChecklistItems = 2,
        }

        /// <summary>SQLCMS values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLCMS
        {
            GET_USER_BY_LOGINS = 1,
        }

        /// <summary>SQLCode values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLCode
        {
            CHECKLIST_RULE_MANAGE_UPDATE_RULE_DETAILS_FOR_DELETE = 1,
            CHECKLIST_RULE_MANAGE_UPDATE_RULE_DETAILS_FOR_MODIFY = 2,
            CHECKLIST_RULE_MANAGE_UPDATE_RULE_DETAILS_SL_NO_FOR_DELETE = 3,
            CHECKLIST_RULE_MANAGE_UPDATE_RULE_HEADER = 4,
            RemoveUserGroupPropertySecurityObjectDetail = 5,
        }

        /// <summary>SQLCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLCodes
        {
            CACHE_UPDATE = 1,
            CACHE_UPDATE_EXCLUDE_ITEM_ID = 2,
            GROUP_SELECT = 3,
            USER_SELECT = 4,
            Risk_GetRecord = 5,
            Risk_CheckUser = 6,
            Risk_CheckCategory = 7,
        }

        /// <summary>SQLCommandIndex_UI_CUSTOMIZATION values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLCommandIndex_UI_CUSTOMIZATION
        {
            SEL_UI_FOR_OBJECT_AND_USER = 30167,
            SEL_UI_LIST_FOR_OBJECT_AND_GROUP = 30168,
            SEL_UI_OBJECT_OF_USER = 3,
        }

        /// <summary>SQLCommands values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLCommands
        {
            ALL_ORIGIN_BUG_STATUS_COUNT = 1,
            MUL_ORIGIN_BUG_STATUS_COUNT = 2,
            MY_ORIGIN_ADMIN_BUG_STATUS_COUNT = 3,
        }

        /// <summary>SQLCorrespondence values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLCorrespondence
        {
            GetCorrespondenceTasksByDocument = 1,
            MarkCorrespondenceDocDeleted = 2,
            UpdateCorrespondenceDocLatestInfo = 3,
        }

        /// <summary>SQLDictionary values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLDictionary
        {
            SchemeMasters_UpdateTypeMasters = 1,
            TypeMaster_EditNewTaskMasterMailTemplate = 2,
        }

        /// <summary>SQLErrorMessageID values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLErrorMessageID
        {
            NoActivityMasterRowReturned = 7,
            NoNGenBlockMasterRowReturned = 2,
            NoOriginMasterRowReturned = 3,
            NoRowReturned = 4,
            NoUserGroupMasterRowReturned = 5,
            NoUserMasterRowReturned = 6,
        }

        /// <summary>SqlExpressions values as the callers name them; spellings of one name are aliases.</summary>
        public enum SqlExpressions
        {
            Workflow_CLOSE = 1,
            Workflow_NOTIFY = 2,
        }

        /// <summary>SQLFile values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLFile
        {
            DocumentFiles = 1,
            RevisedDocumentFiles = 2,
        }

        /// <summary>SQLFIZ values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLFIZ
        {
            DelIFFailedinTransactionByGenealogyString = 1,
            DelIFFailedinTransactionByOrderID = 2,
        }

        /// <summary>SQLFunctionCode groups the enums below.</summary>
        public static class SQLFunctionCode
        {
            /// <summary>WBS values as the callers name them; spellings of one name are aliases.</summary>
            public enum WBS
            {
                RetrieveAllProjectTaskWithLocationAss = 1,
                RetrieveAllTaskRelations = 2,
                UpdateTBAScheduleViolationbygprojectid = 3,
                UpdateTBAScheduleViolationbytaskid = 4,
            }
        }

        /// <summary>SqlID values as the callers name them; spellings of one name are aliases.</summary>
        public enum SqlID
        {
            DOCUMENT_GET_DOCUMENT_DETAILS_BY_ID = 1,
            DOCUMENT_GET_MULTIPLE_GENO_KEY_BY_ID = 2,
            PARTS_GET_PART_DETAILS_BY_ID = 3,
            TASK_GET_TASK_BY_DOCUMENT = 4,
            TASK_GET_TASK_DETAILS_BY_ID = 5,
            TASK_GET_WBS_DETAILS_BY_ID = 6,
            TASK_SELECT_DEPENDENCIES_BY_TASK_ID = 7,
            TASK_SELECT_SYSTEM_BY_DOCUMENT = 8,
        }

        /// <summary>SQLID values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLID
        {
            CustomManageUI_DeleteItemDetails = 30169,
            CustomManageUI_DeleteUIItems = 30170,
            CustomManageUI_DeleteUIMaster = 3,
            CustomManageUI_DeleteUIObjectLinks = 4,
            CustomManageUI_DeleteUIProfile = 5,
            CustomManageUI_DeleteUISections = 30171,
            SQLID_2059 = 7,
            sqlidGetLogOperation_001 = 8,
            UICustomization_GetUICustomlayoutDefinition = 9,
            UICustomization_UpdateUICustomLayout = 10,
            sqlidGetNextCounterId_001 = 11,
        }

        /// <summary>SQLId values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLId
        {
            GET_ACTIVITY_BY_ID = 1,
            GET_LINK_VALIDATION_COM_CHECK_DATA_RESULT = 30172,
            GET_LINK_VALIDATION_LOGS_BY_LINK_BK_ACT_ID = 17,
            GET_LINK_VALIDATION_LOGS_BY_LINK_BK_ID = 4,
            GET_LINK_VALIDATION_LOGS_BY_LINK_ORDER_NO = 5,
            GET_LINK_VALIDATION_LOGS_BY_ORDER_NO = 30173,
            GET_PROJECT_ROLE_BY_ID = 30174,
            S_GET_BETA_DISTRIBUTION_PAYMENT_TERM = 8,
            S_GET_DATE_FORMAT_PREFERENCE = 9,
            S_GET_PARENT_PAYMENT_TERM = 10,
            SP_GET_CASHFLOW_PAYMENT = 11,
        }

        /// <summary>SQLID_CHKST values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLID_CHKST
        {
            ChecklistAttendenceCount = 1,
            ClearChecklistReminderStatus = 2,
            GetChecklistStatus = 3,
            GetChecklistStatusApprTypeid = 4,
            GetChecklistTriggerIdByStageRule = 5,
            GetExceptionChecklistCountForTransmPendNotification = 6,
            UpdateChecklistStatus = 7,
        }

        /// <summary>SQLID_WRKFL values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLID_WRKFL
        {
            GetChecklistInfo = 1,
        }

        /// <summary>SQLIDVendorManagement values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLIDVendorManagement
        {
            GetVendorPrequalificationDetail = 1,
            GetVendorTemplatePropertyDetailsByTemplateID = 2,
            GetVendorTemplatePropertyLOVDetailsByTemplateID = 3,
            LOCATION_GetLocations = 4,
            VENDORPORTAL_GetSpecilisations = 5,
        }

        /// <summary>SQLIndex values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLIndex
        {
            BaselineDetails = 1,
            BudgetSummary = 2,
            FindUserInMeeting = 3,
            GetMeetingByIDDecline = 4,
            GetMeetingByIDMarkAttendance = 5,
            GetMeetingByUsers = 6,
            GetMeetingExternalUsers = 7,
            GetMeetingUsers = 8,
            UpdateMeetingStaus = 9,
            UpdateUserStatus = 10,
        }

        /// <summary>SQLIndexes groups the enums below and the numbers callers read from it directly (MNG_UI_ITEMS_SQL_00N is UICU #N: UICU #1 is ValidateManageUIItems' header query).</summary>
        public static class SQLIndexes
        {
            public const int MNG_UI_ITEMS_SQL_004 = 4;
            public const int MNG_UI_ITEMS_SQL_005 = 5;
            public const int MNG_UI_ITEMS_SQL_011 = 11;
            /// <summary>Pro values as the callers name them; spellings of one name are aliases.</summary>
            public enum Pro
            {
                GetResourceActualDurationDetails = 1,
                GetResourceActualDurations = 2,
                ManageResourceActualDuration = 3,
                ManageResourceActualDurationRemove = 4,
            }
        }

        /// <summary>SQLKWM values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLKWM
        {
            DocumentPackageCorrespondence = 1,
        }

        /// <summary>SQLList values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLList
        {
            TEMP_MAIL_MAPPING_FAILURE = 1,
        }

        /// <summary>SQLManage values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLManage
        {
            GetProjectRFICoordinator = 30175,
        }

        /// <summary>SQLMarkup values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLMarkup
        {
            DeleteRevisionMarkupFiles = 1,
            DeleteRevisionMarkups = 2,
        }

        /// <summary>SQLMessageType values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLMessageType
        {
            NONE = 0,
        }

        /// <summary>SQLModules values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLModules
        {
            ORDER_SPECIALISATION_LIST = 1,
        }

        /// <summary>SQLObjectTypes values as the callers name them (GetCustomObjectTableName compares them with the object types its callers pass); spellings of one name are aliases.</summary>
        public enum SQLObjectTypes
        {
            ActionMaster = (int)Objects.TASK, // a task (an action): RemoveTask removes its custom properties under Objects.Task, from CUSTOM_TASK_CHAR_DETAILS
            BOMMaster = 2,
            ChangeNoteMaster = 3,
            ChangeRequestMaster = 4,
            CorrespondenceMaster = 5,
            DocumentMaster = (int)Objects.DOCUMENT,
            estimatingItem = (int)Objects.oBILLOFQUANTITY, // the BOQ item: GetBOQItemDetails asks its table pair (CUSTOM_BOQ_CHAR_DETAILS) under oBILLOFQUANTITY
            estimatingItemRevision = (int)Objects.oSPECIALISATION, // the BOQ items of a specialisation, on which ValidateManageBOQ checks a new item's properties (CoreModules.ORDER_SPECIALISATION): the BOQ table pair
            GenericMaster = (int)Objects.Independant_Column,
            GenericObject = 10,
            GenericObjectRevision = 11,
            IssueMaster = 12,
            PartMaster = 13,
            ProductStructure = 14,
            ProductStructureRevision = 15,
            ProjectMaster = (int)Objects.PROJECT,
            ProjectOrderTypeMaster = 17,
            ProjectOrderTypeMasterRevision = 18,
            QualityMaster = 19,
            SafetyMaster = 20,
            SnagMaster = 21,
            submittalIssueMaster = 22,
            submittalReceiptMaster = 23,
            taskTemplate = (int)Objects.TASK_RULE_DETAILS, // a task's rule, whose properties CreateTaskRule saves under TASK_RULE_DETAILS
            TaskTemplateMaster = (int)Objects.TASK_RULE, // the rule template of a task level (GetCustomProperties(TaskRule, GENO_KEY)); folded into taskTemplate as CWorkBreakdownStructure.CreateTaskRule asks of TASK_RULE
            TimesheetMaster = 26,
            TransmittalIssueMaster = 27,
            TransmittalReceiptMaster = 28,
            UserMaster = 29,
            UserOrigMaster = 30,
        }

        /// <summary>SQLOPROri values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLOPROri
        {
            GetStepDataByOrderID = 1,
        }

        /// <summary>SQLPersonalFolder values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLPersonalFolder
        {
            GetPersonalFolderCriteria = 30176,
            GetPersonalFolderPropertiesByCriteria = 30177,
        }

        /// <summary>SQLProduction values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLProduction
        {
            GetProductionByOrderID = 1,
        }

        /// <summary>SQLQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLQueries
        {
            CheckMessageContentIdByRunId = 1,
            mConfiguration_GetUserDeviceDetails = 2,
            mExTenderOrder_MailAttachmentFlag = 3,
            mGetMailBoxDetails = 4,
            mGetMailPushData = 5,
            mGetRunId = 6,
            UpdatePushStatus = 7,
            GetInternalEmailAddresses = 8,
        }

        /// <summary>SQLQueries_BizLogic values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLQueries_BizLogic
        {
            GetParentUIInformation = 2,
        }

        /// <summary>SQLQuery values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLQuery
        {
            DELETE_MINUTES_ATTACHMENT_RELATIONSHIP = 1,
            GET_DOCUMENT_DETAILS = 2,
            GET_GENO_GROUP_SECURITY_DETAILS = 3,
            GET_GENO_USER_SECURITY_DETAILS = 4,
            GET_GROUP_OBJECT_SECURITY_DETAILS = 5,
            GET_GROUP_WF_SECURITY_DETAILS = 6,
            GET_MI_GROUP_SECURITY_DETAILS = 7,
            GET_MINUTE_ATTACHMENT_EXTERNAL_RESOURCE = 8,
            GET_MINUTE_COMMENTS_EXTERNAL_RESOURCE = 9,
            GET_MINUTES_DETAILS_EXTERNAL_RESOURCE = 10,
            GET_MI_USER_SECURITY_DETAILS = 11,
            GET_MODULE_GROUP_SECURITY_DETAILS = 12,
            GET_MODULE_USER_SECURITY_DETAILS = 13,
            GetNumberingTemplateMasterBlockDetails = 14,
            GetNumberingTemplateMasterBlockLinks = 15,
            GetNumberingTemplateMasterDetails = 16,
            GetNumberingTemplateMasterList = 17,
            GetSchemaManageLOV = 18,
            GetSchemaUpdateLOV = 19,
            GET_TABLE_DEF_INFO = 20,
            GET_USER_OBJECT_SECURITY_DETAILS = 21,
            GET_USER_WF_SECURITY_DETAILS = 22,
            TASKMANAGEMENT_TASK_PREDECESSOR_FQACC_UPDATION = 23,
            UpdateLOV = 24,
            GET_CONTRACTS_PAYMENT_TERM = 25,
            GET_ORDERS_PAYMENT_TERM = 26,
            GET_VENDORREQUEST_PAYMENT_TERM = 27,
        }

        /// <summary>SqlQuerySelect values as the callers name them; spellings of one name are aliases.</summary>
        public enum SqlQuerySelect
        {
            ValidateLinkedTasksCircularDependency = 1,
        }

        /// <summary>SQLQueryType values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLQueryType
        {
            ND_LIVE_COMMENTS = 1,
        }

        /// <summary>SQLs groups the enums below and the numbers callers read from it directly.</summary>
        public static class SQLs
        {
            public const int ADD_SNAG_APPROVAL_USERS = 1;
            public const int ADD_SNAG_DOCS = 2;
            public const int ADD_SNAG_FILE = 3;
            public const int ADD_SNAG_NOTIFICATION_USERS = 4;
            public const int ADD_SNAG_RESOLVE_USERS = 5;
            public const int ADD_SNAG_TASK = 6;
            public const int AREA_CODE_SEL_5 = 62;
            public const int BOQ_SELECT_DECIMAL_PRECISSION = 8;
            public const int BOQ_SELECT_ITEM_DETAILS = 9;
            public const int BOQ_SELECT_REVISION_HEADINFO = 10;
            public const int BOQ_SELECT_SEARCH_RELATED_ITEMS = 11;
            public const int BZL_GET_CALENDAR_DETAIL_OF_THE_DAY = 12;
            public const int BZL_GET_CALENDAR_DETAILS_ON_THE_DAY = 13;
            public const int BZL_GET_CALENDAR_DETAILS_ON_THE_DAYS = 14;
            public const int BZL_GET_CALENDAR_STARTTIME = 15;
            public const int BZL_GET_USER_CALENDAR = 16;
            public const int BZL_GET_USER_PROJECT_CALENDAR = 17;
            public const int Count = 18;
            public const int DefectMgmt_01 = 19;
            public const int DefectMgmt_02 = 20;
            public const int DefectMgmt_03 = 21;
            public const int DefectMgmt_04 = 22;
            public const int DELETE_SNAG_IMAGES = 24;
            public const int DOCUMENT_SQL_004_TYPE_DOC_CRITERIA_NAME_WITH_FIELDNAME_PARAM = 25;
            public const int DOCUMENT_SQL_005_TYPE_DOC_CUST_DET_WITH_FIELDNAME_PARAM = 26;
            public const int DOCUMENT_SQL_006_TYPE_DOC_CUST_SUBJECT_DETAILS = 27;
            public const int eGetInternalUsersEmailIDByUserIDs = 28;
            public const int GetGroupWiseLCSForProject = 29;
            public const int GetGroupWiseLCSForProject1 = 30;
            public const int GetGroupWiseLCSForProject2 = 31;
            public const int GetGroupWiseLCSForProject3 = 32;
            public const int GET_ORD_AREA_DTL_1 = 33;
            public const int GetOrderStatus = 34;
            public const int GET_SNAG_INFO_BY_SNAG_ID = 35;
            public const int GET_SNAGS_IMAGES_INFO = 36;
            public const int GET_TASK_DETAILS_FOR_TASK_ID = 37;
            public const int ISSUE_SQL_11 = 38;
            public const int LoadTemplateBlockLinksbyTemplateId = 39;
            public const int LoadTemplatebyTemplateIdandBlockId = 40;
            public const int PM_GET_ORDER = 41;
            public const int RemoveGroupWiseLCSForProject = 42;
            public const int RemoveGroupWiseSubmittalTypeForProject = 43;
            public const int RULE_CRITERIA_DTL_SEL_1 = 44;
            public const int RULE_DATE_CRITERIA_DEL_1 = 45;
            public const int RULE_DATE_CRITERIA_DTL_DEL_1 = 46;
            public const int SetGroupWiseLCSForProject = 56;
            public const int SetGroupWiseSubmittalTypeForProject = 57;
            public const int Task_37 = 58;
            public const int UPDATE_SNAG = 60;
            public const int UPDATE_SNAG_IMAGES = 61;
            /// <summary>CWorkBreakdownStructure values as the callers name them; spellings of one name are aliases.</summary>
            public enum CWorkBreakdownStructure
            {
                GetRelatedFileDetails = 1,
                GetTask = 2,
                GetTaskAndRelations = 3,
                UpdateTaskRelatedFileDb = 4,
            }
        }

        /// <summary>SQLScripts values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLScripts
        {
            GetClassificationType = 1,
            GetPersonalFolderFilters = 2,
            GetPersonalFolderHeader = 3,
            PersonalFolderObjectDeLink = 4,
        }

        /// <summary>SQLSecurity values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLSecurity
        {
            DeleteObjectSecurity = 1,
        }

        /// <summary>SQLSENV values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLSENV
        {
            GetEnvironmentToPassThrough = 1,
            GetEnvObjectProperties = 2,
        }

        /// <summary>SQLSFCOrderStep values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLSFCOrderStep
        {
            DeleteOrderStepsFromWorkOrder = 1,
            GetOrderStepsFromWorkOrder = 2,
        }

        /// <summary>SQLSFIZConfig values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLSFIZConfig
        {
            GetPropertyDetailsByProcessID = 1,
        }

        /// <summary>SQLStatement groups the enums below and the numbers callers read from it directly.</summary>
        public static class SQLStatement
        {
            public const int SQLGetServerDetails = 1;
            public const int WBS_REQ_DTL = 30009;
            public const int WBS_TASK_LEVEL_DETAILS = 9;
            public const int WBS_TASKS_BY_PROJID_PLUS_DURATION = 4;
            public const int WBS_TASKS_MIN_MAX = 5;
            public const int WBS_UPD_TASK_CONSTRAINTS = 30010;
            /// <summary>Code values as the callers name them; spellings of one name are aliases.</summary>
            public enum Code
            {
                ConditionIsDocumentRecallOrNot = 30178,
                DocumentIndexTables = 2,
                FindAreaMatchInDocumentTable = 29,
                FindGroupMatchInDocumentTable = 4,
                FindResourcesMatchInDocumentTable = 5,
                FindTransdocMatchInDocumentTable = 30,
                GetCurrentStage = 32,
                JoinDocTransAsassociateDocTransinDocumentTable = 8,
                JoinWFStageINDOCUMENTTABLE = 9,
                JoinWFWORKFLOWINDOCUMENTTABLE = 31,
                ListingFilterFieldsDefaultFields = 11,
                ProcessAreaCodeINDOCTABLE = 30179,
                ProcessCNCodeFromDT = 13,
                ProcessCompanyOrderTypeINDOCTABLE = 14,
                ProcessCorrespondenceIndexItemsINDOCTABLE = 30181,
                ProcessCRCodeFromDT = 30180,
                ProcessWFStageINDOCTABLE = 17,
                ProcessWFWORKFLOWINDOCTABLE = 18,
                ProjectResourcesJoininDocTable = 19,
                SimpleSearchFilterFieldsDefaultFields = 30182,
                TableCompanyOrderTypeINDOCUMENTTABLE = 21,
                TableCorrespondenceIndexItemsINDOCUMENTTABLE = 22,
                TableLatestTransDocINDOCUMENTTABLE = 23,
                TablePRProjectGroupINDOCUMENTTABLE = 24,
                TableTransDocINDOCUMENTTABLE = 25,
                UserFilesJoin = 26,
                ZENDAVOClientGroupDescription = 27,
                ZENDAVOClientGroupDetail = 28,
            }
        }

        /// <summary>SQLStatements values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLStatements
        {
            DL_READ_CHECK_EXISTING_USER_GROUP = 1,
            DL_READ_CHECK_EXISTING_USERS_LIST = 2,
            DL_READ_USER_CHECK_USER_NAME = 3,
            GET_RISK = 4,
            GET_RISK_ACTIONS = 5,
            GET_RISKCATEGORY = 6,
            GET_RISKOWNER = 7,
        }

        /// <summary>SqlStatements values as the callers name them; spellings of one name are aliases.</summary>
        public enum SqlStatements
        {
            SQL_10_BOOKINGCODEROLEDELINK_MANAGETIMESHEETBOOKINGCODELINK = 1,
            SQL_1_TIMELOG_BOOKINGCODEORIGINBC_GETDETAIL = 2,
            SQL_4_TIMELOG_BOOKINGCODEORIGINBC_MANAGETIMESHEETBOOKINGCODELINK = 3,
            SQL_6_BOOKINGCODEDISCIPLINELINK_BOOKINGCODEACTIVITYLINK_MANAGETIMESHEETBOOKINGCODELINK = 4,
            SQL_7_BOOKINGCODEDISCIPLINELINK_MANAGETIMESHEETBOOKINGCODELINK = 5,
            SQL_8_BOOKINGCODEDISCIPLINELINK_BOOKINGCODEROLELINK_MANAGETIMESHEETBOOKINGCODELINK = 6,
            SQL_9_BOOKINGCODEACTIVITYDELINK_MANAGETIMESHEETBOOKINGCODELINK = 7,
        }

        /// <summary>SQLTransmittal values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLTransmittal
        {
            MarkRevisionTransmittalDocDeleted = 1,
            MarkTransmittalDocDeleted = 2,
        }

        /// <summary>SQLWorkflow values as the callers name them; spellings of one name are aliases.</summary>
        public enum SQLWorkflow
        {
            GetObjectRunDetails = 1,
        }

        /// <summary>SSOType values as the callers name them; spellings of one name are aliases.</summary>
        public enum SSOType
        {
            DISABLED = 1,
            SAML2 = 2,
        }

        /// <summary>StackTraceType values as the callers name them; spellings of one name are aliases.</summary>
        public enum StackTraceType
        {
            Next = 1,
        }

        /// <summary>STAGE values as the callers name them; spellings of one name are aliases.</summary>
        public enum STAGE
        {
            STAGE_TYPE = 1,
        }

        /// <summary>StageConditionType values as the callers name them; spellings of one name are aliases.</summary>
        public enum StageConditionType
        {
            MAIN = 1,
        }

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int StageId = 11;

        /// <summary>StageStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum StageStatus
        {
            // The status the run writes on a stage it opens (Workflow.StageStatus.Active, CWorkflow.ProcessActivateDeActivateStage's "//Active"), which CTransmittal.ManageTransmitalQueue seeks.
            ACTIVE = Workflow.StageStatus.Active,
            SENT_TO = 2,
        }

        /// <summary>StageType values as the callers name them; spellings of one name are aliases.</summary>
        public enum StageType
        {
            RECORD = 1,
        }

        /// <summary>StageTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum StageTypes
        {
            Authorize = 1,
        }

        /// <summary>StandardMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum StandardMessages
        {
            NOT_SET = 1,
        }

        /// <summary>State values as the callers name them; spellings of one name are aliases.</summary>
        public enum State
        {
            STATUS_ACTIVE = 1,
            STATUS_WRENCH_XCHANGE_APPROVED = 2,
            STATUS_WRENCH_XCHANGE_DENIED = 3,
            /// <summary>The status of an enrolment request (1, as EnrollWrenchXchange posts it), until the operator decides.</summary>
            STATUS_WRENCH_XCHANGE_IN_APPROVAL = 1,
            /// <summary>An enrolment kept but not approved (0: enrolling again updates it).</summary>
            STATUS_WRENCH_XCHANGE_NOTAPPROVED = 0,
            Updated = 6,
        }

        /// <summary>Statement values as the callers name them; spellings of one name are aliases.</summary>
        public enum Statement
        {
            ReviseTask_AlternateId = 1,
            vRevise_fsu_FindChildNodes = 2,
            vRevise_fsu_UpdateTaskRevNo = 3,
            vRevise_fsu_UpdateTaskRevNoForParentOfWBS = 4,
        }

        /// <summary>States values as the callers name them; spellings of one name are aliases.</summary>
        public enum States
        {
            WF_APPROVAL = (int)TRLRequestStatus.Approved,
            WF_REJECT = (int)TRLRequestStatus.Rejected,
        }

        /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
        public enum Status
        {
            Completed = 1,
            eApproved = 2,
            eComplete = (int)ReturnCode.Success,
            Failed = (int)ReturnCode.Failure,
            // The statuses IssueDocument and Release write to DOC_STATUS, which CTransmittal.Release and CDocument.Checkin read.
            Issued = Document.DocumentStatus.ISSUED,
            RELEASED = DocumentStatus.Released,
            Released = RELEASED,
            STATUS_CANCELLED = 7,
            STATUS_COMPLETED = 8,
            STATUS_PENDING = 9,
            SUCCESS = (int)ReturnCode.Success,
            Success = SUCCESS,
        }

        /// <summary>StatusCode: message numbers (EXCEPTION, FAILURE, ...) and the process statuses callers set into
        /// Messages.ProcessStatus as ints (Success, Failure: their ReturnCode values).</summary>
        public static class StatusCode
        {
            public const int EXCEPTION = 1;
            public const int FAILURE = 2;
            public const int Failure = (int)ReturnCode.Failure;
            public const int NO_DETAILS_FOUND = 3;
            public const int PARAMS_INSUFFICIENT = 4;
            public const int Success = (int)ReturnCode.Success;
        }

        /// <summary>StatusReview values as the callers name them; spellings of one name are aliases.</summary>
        public enum StatusReview
        {
            Signed = 1,
        }

        /// <summary>StoredProcedures values as the callers name them; spellings of one name are aliases.</summary>
        public enum StoredProcedures
        {
            INPUT_MAIN = 1,
        }

        /// <summary>StoredProcedureTableNames values as the callers name them; spellings of one name are aliases.</summary>
        public static class StoredProcedureTableNames
        {
            public const string INPUT_MAIN = "INPUT_MAIN";
        }

        /// <summary>StructTables values as the callers name them; spellings of one name are aliases.</summary>
        public enum StructTables
        {
            INPUT_CRITERIA_DETAILS = 1,
        }

        /// <summary>SubMenu values as the callers name them; spellings of one name are aliases.</summary>
        public enum SubMenu
        {
            TENDER_BID_AUTOCLOSE = 1,
        }

        /// <summary>Submittal groups the enums below and the numbers callers read from it directly.</summary>
        public static class Submittal
        {
            public const int SelectSubmittalMTID = 1;
            /// <summary>BooleanFlag values as the callers name them; spellings of one name are aliases.</summary>
            public enum BooleanFlag
            {
                Ok = 1,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                OperationLog = 2,
                Submittal = 3,
                SUBMITTAL_ID = Submittal,
            }
            /// <summary>MessageCode values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageCode
            {
                EMPTY_INPUT = 1,
                NO_DETACH_CONFIG_FILES = 2,
                NO_EDIT_CONFIG_FILES = 3,
                NO_EDIT_CONFIG_RECIPIENTS = 4,
                NO_EDIT_CONFIG_REPORT = 5,
                NO_UPDATE_CONFIG_FILES = 6,
                NO_UPDATE_CONFIG_REPORT = 7,
                REMOVE_FORBIDDEN = 8,
                UNHANDLED_EXCEPTION = 9,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                ADD_FILE_FROM_EXISTING_FILE = 1,
                ADD_OR_EDIT_SUBMITTALS = 2,
                COMPLETE_SUBMITTAL = 3,
                CREATE_SUBMITTAL = 4,
                EDIT_SUBMITTAL = 5,
                Edit_Submittal = EDIT_SUBMITTAL,
                NOMINAL = 6,
                REMOVE_IN_AUTH = 7,
                SUBMIT_SUBMITTAL = 8,
                SUBMITTAL_TABS_SHOW_ALL_SUBMITTAL_FILES_TAB = 9,
            }
            /// <summary>SubmittalMsg values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubmittalMsg
            {
                AddFileToDatabaseFailed = 1,
                Exception = 2,
                GetSubmittalDetailsFailed = 3,
                LoginNameNotFound = 4,
            }
            /// <summary>SubmittalProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubmittalProperties
            {
                fileDetails = 1,
                RecipientDetails = 2,
                SubmittalHeader = 3,
            }
            /// <summary>SubmittalQueries values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubmittalQueries
            {
                GetFileDetails = 1,
                GetRecipientDetails = 2,
                GetSubmittalHeader = 3,
                GetSubmittalWorkspace = 4,
                GetSubmittalWorkspaceForTotalCount = 5,
                RegisterSubmittalFiles = 6,
            }
            /// <summary>Submittals values as the callers name them; spellings of one name are aliases.</summary>
            public enum Submittals
            {
                SUBMITTALS = 1,
            }
            /// <summary>SubmittalStatus values as the callers name them; spellings of one name are aliases.</summary>
            /// <remarks>SUBMITTAL_MST.SUBMITTAL_STATUS as the entries write it: 0 when CreateSubmittal makes it (submitted only from 0,
            /// ValidateSubmitSubmittal), 1 when SubmitSubmittal submits it, 2 when CompleteSubmittal completes it, the last any entry
            /// writes. Numbered 1/2/3 here before, a submitted submittal read as closed and a completed one as in authoring.</remarks>
            public enum SubmittalStatus
            {
                CLOSED = 2,
                IN_AUTHORING = 0,
                SUBMITTED = 1,
            }
        }

        /// <summary>SUBMITTAL_PACKAGE_MESSAGE_CODE values as the callers name them; spellings of one name are aliases.</summary>
        public enum SUBMITTAL_PACKAGE_MESSAGE_CODE
        {
            MANDATORY_CUSTOM_PROPERTY = 1,
        }

        /// <summary>SubmittalCommand values as the callers name them; spellings of one name are aliases.</summary>
        public enum SubmittalCommand
        {
            GET_SUBMITTAL_FILE_DETAILS = 1,
            VALIDATE_SUBMITTAL_FILES_DOC_TYPE = 2,
        }

        /// <summary>SubmittalHeaderStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum SubmittalHeaderStatus
        {
            DRAFT = 1,
            SUBMITTED = 2,
        }

        /// <summary>SubmittalMaster values as the callers name them; spellings of one name are aliases.</summary>
        public enum SubmittalMaster
        {
            ORDER_ID = 1,
            SUBMITTAL_ID = 2,
        }

        /// <summary>SubmittalStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum SubmittalStatus
        {
            DRAFT = 1,
        }

        /// <summary>SubObjectType values as the callers name them; spellings of one name are aliases.</summary>
        public enum SubObjectType
        {
            BizLogic = 1,
            FileArchive = 2,
            FileShared = 3,
            FileSource = 4,
            FileWip = 5,
            InstantClient = 6,
            PersonalFolder = 7,
            WrenchUI = 8,
        }

        /// <summary>SubOp values as the callers name them; spellings of one name are aliases.</summary>
        public enum SubOp
        {
            Alert = 1,
        }

        /// <summary>SubOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum SubOperations
        {
            StageReleaseClassTaskMail = 1,
            StageReleaseCurriculumMail = 2,
            StageReleaseMail = 3,
            WFClassTaskApprovalMail = 4,
            WFClassTaskRerouteToStage = 5,
            WFCourseApprovalMail = 6,
            WFCurriculumApprovalMail = 7,
            WFRerouteToStage = 8,
        }

        /// <summary>SubOperationsList values as the callers name them; spellings of one name are aliases.</summary>
        public enum SubOperationsList
        {
            TRQMAIL = 1,
        }

        /// <summary>SubRoutines_BizLogic values as the callers name them; spellings of one name are aliases.</summary>
        public enum SubRoutines_BizLogic
        {
            GetNextId = 1,
        }

        /// <summary>SubscriptionObjects values as the callers name them; spellings of one name are aliases.</summary>
        public enum SubscriptionObjects
        {
            TRANSMITTAL = 1,
        }

        /// <summary>SuccessOrFail values as the callers name them; spellings of one name are aliases.</summary>
        public enum SuccessOrFail
        {
            SUCCESS = 1,
        }

        /// <summary>Supplementary groups the enums below.</summary>
        public static class Supplementary
        {
            /// <summary>DataSetTableName values as the callers name them; spellings of one name are aliases.</summary>
            public static class DataSetTableName
            {
                public const string INPUT_MAIN = "INPUT_MAIN";
                public const string INPUT_PROPERTIES = "INPUT_PROPERTIES";
            }
        }

        /// <summary>SysConfig groups the enums below.</summary>
        public static class SysConfig
        {
            /// <summary>SysConfigField values as the callers name them; spellings of one name are aliases.</summary>
            public enum SysConfigField
            {
                NATIVE_SERVER_ID = 1,
            }
        }

        /// <summary>SysFieldsOfCustomChars values as the callers name them (read as numbers with AsInteger()).</summary>
        public enum SysFieldsOfCustomChars
        {
            GEN_CT = 1,
            GEN_DISP = 2,
            GEN_JHOLDER = 3,
            GEN_USER = 4,
        }

        /// <summary>SYSTEM values as the callers name them; spellings of one name are aliases.</summary>
        public enum SYSTEM
        {
            SQL_EXCEPTION = 1,
        }

        /// <summary>SystemAction values as the callers name them; spellings of one name are aliases.</summary>
        public enum SystemAction
        {
            Display = 1,
        }

        /// <summary>SystemFunctions values as the callers name them; spellings of one name are aliases.</summary>
        public enum SystemFunctions
        {
            DATA_REQUEST_OBJECT_NOT_SET = 1,
        }

        /// <summary>SystemMessageBankIndex values as the callers name them; spellings of one name are aliases.</summary>
        public enum SystemMessageBankIndex
        {
            SearchCriteriaRequired = 1,
        }

        /// <summary>SystemMessageCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum SystemMessageCodes
        {
            EXCEPTION = 1,
        }

        /// <summary>SystemMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum SystemMessages
        {
            ERR_ID_GEN = 1,
            INST_ID_VERIFY = 2,
            SYSTEM_ERROR_TMPL = 3,
            SYSTEM_EXCEPTION = 4,
            ZERO_ID = 5,
            ZERO_ID_GEN = 6,
            SELECT_DATA_ERROR = 7,
            NO_DP_FOR_VAULT = 8,
        }

        /// <summary>SystemMessageVariations values as the callers name them; spellings of one name are aliases.</summary>
        public enum SystemMessageVariations
        {
            MissingParameter = 1,
            SystemException = 2,
        }

        /// <summary>SystemSettingsValue values as the callers name them; spellings of one name are aliases.</summary>
        public enum SystemSettingsValue
        {
            SYSTEM_ERR_CATEGORY_ID = 1,
        }
        /// <summary>ScheuleProcessAction: the operation a scheduled process request carries (CTender.UpdateTenderProperties).</summary>
        public enum ScheuleProcessAction
        {
            AddBooking = 1,
        }
        /// <summary>ScheuleProcessSource: the parent process of a scheduled process request; Regular has none (0).</summary>
        public enum ScheuleProcessSource
        {
            Regular = 0,
        }
    }
}
