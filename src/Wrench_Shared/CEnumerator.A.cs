using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>AccessControl groups the enums below and the numbers callers read from it directly.</summary>
        public static partial class AccessControl
        {
            public const int SEL_DEFAULT_MFA_SETTINGS_SQL = 1;
            public const int SEL_ORIGIN_MFA_SETTINGS_SQL = 2;
            public const int SEL_USER_SQL = 3;
            /// <summary>ConnectedService values as the callers name them; spellings of one name are aliases.</summary>
            public enum ConnectedService
            {
                AtomSOAP = 1,
                None = 0,
                SiteServer = 2,
                WrenchClient = 3,
                WrenchFileServerService = 4,
                WrenchWebAPI = 5,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                GuestLogin = 1,
                GuestLoginId = GuestLogin,
                GuestUser = 3,
                OTP = 4,
                Token = 5,
                UserLog = 6,
                USER_LOG_ID = UserLog,
            }
            /// <summary>IdentityType values as the callers name them; spellings of one name are aliases.</summary>
            public enum IdentityType
            {
                AD_UserID = 1,
                EmailID = 2,
            }
            /// <summary>LoginStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum LoginStatus
            {
                FAILURE = 1,
                Inactive = 2,
                NONE = 0,
                UserLoginActive = 3,
            }
            /// <summary>LogOutType values as the callers name them; spellings of one name are aliases.</summary>
            public enum LogOutType
            {
                Forced = 1,
                FORCED_LOG_OUT = 2,
                IdleLogout = 3,
                InactivityTimeOut = 4,
                Manual = 5,
                NONE = 0,
                UserActionLogOut = 6,
                UserInvocation = 7,
            }
            /// <summary>MessageCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageCodes
            {
                API_REQUEST_MISSING = 1,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                LOG_IN = 1,
                LogIn = LOG_IN,
                LOG_OUT = 2,
                LogOut = LOG_OUT,
            }
            /// <summary>ServerType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ServerType
            {
                Cloud = 1,
                EXPRESS = 2,
            }
            /// <summary>OPERATION_ID (operations of a sign-in OTP) values as the callers name them; spellings of one name are aliases.</summary>
            public enum OPERATION_ID
            {
                TWO_FACTOR_AUTH = 1,
            }
            /// <summary>SUB_OPERATION_ID (how an OTP is sent) values as the callers name them; spellings of one name are aliases.</summary>
            public enum SUB_OPERATION_ID
            {
                OTP_MAIL = 1,
            }
        }

        /// <summary>AccessControlSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum AccessControlSQL
        {
            GET_PASSWORD_HISTORY = 16,
            GET_PASSWORD_POLICY_DETAILS = 15,
            GET_SERVER_DETAILS = 9,
            GET_USER_DETAILS = 4,
        }

        /// <summary>Accessibility values as the callers name them; spellings of one name are aliases.</summary>
        public enum Accessibility
        {
            GLOBAL = 1,
            PRIVATE = 2,
        }

        /// <summary>AccessRule values as the callers name them; spellings of one name are aliases.</summary>
        public enum AccessRule
        {
            Add = 1,
        }

        /// <summary>Account values as the callers name them; spellings of one name are aliases.</summary>
        public enum Account
        {
            CompanyListing_RestrictToProjSecurity = 1,
            CompanyListing_RestrictToProjSecurity_WrenchedOnlyProjects = 2,
        }

        /// <summary>ACCT_MASTER_Messages values as the callers name them; spellings of one name are aliases.</summary>
        public enum ACCT_MASTER_Messages
        {
            DB_UPDATE_FAILED = 1,
        }

        /// <summary>Acknowledge values as the callers name them; spellings of one name are aliases.</summary>
        public enum Acknowledge
        {
            Acknowledged = 1,
        }

        /// <summary>Action values as the callers name them; spellings of one name are aliases.</summary>
        public enum Action
        {
            ADD = 1,
            DELETE = 2,
            // ProcessMomEscalation's meeting mail: the minute reminder, the one GetRoleBasedMeetingMail branch that reads the
            // overdue minutes (LOGIN_NAME, MINUTES_ID) it passes.
            Process = Meeting.Operations.MEETING_MINUTE_REMINDER,
        }

        /// <summary>ActioneeType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ActioneeType
        {
            EXTERNAL_RESOURCE = 1,
            Vendor = 2,
        }

        /// <summary>ActionItem groups the enums below.</summary>
        public static class ActionItem
        {
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                Active = 1,
                Assigned = 2,
                CANCELLED = 3,
                Closed = 4,
                Completed = 5,
                DONE = 6,
                Draft = 7,
                InComplete = 8,
                InProgress = 9,
                New = 10,
                Not_executed = 11,
                Open = 12,
            }
        }

        /// <summary>ActionItemStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum ActionItemStatus
        {
            Cancelled = 1,
            Closed = 2,
            Complete = 3,
            Reverted = 4,
        }

        /// <summary>ActionLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum ActionLevel
        {
            Object = 1,
        }

        /// <summary>ActionRuleTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ActionRuleTypes
        {
            Auto = 1,
            Complete = 2,
            Manual = 3,
        }

        /// <summary>Actions values as the callers name them; spellings of one name are aliases.</summary>
        public enum Actions
        {
            REFRESH = 1,
        }

        /// <summary>ActionType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ActionType
        {
            TRANSMITTAL = 1,
        }

        /// <summary>ActiveStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum ActiveStatus
        {
            APPROVED = Part.Status.Approved,
            INACTIVE = Part.Status.InActive,
        }

        /// <summary>Activity groups the enums below and the numbers callers read from it directly.</summary>
        public static class Activity
        {
            public const int ActivityListingForUser_RestrictToProjSecurity = 1;
            public const int GetActivityMSTRByRawIDFilter = 2;
            public const int GetActivityTasksForUser = 3;
            public const int GetDisciplineByDisciplineCodeFilter = 4;
            public const int ListActivitiesAccessedbyMe = 5;
            public const int ListActivitiesAccessedbyMe_ProjectSecurity = 6;
            public const int TaskListingForUser = 7;
            public const int TaskListingForUser_RestrictToProjSecurity = 8;
            /// <summary>ActivityValidationCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ActivityValidationCodes
            {
                UserNotValid = 1,
            }
        }

        /// <summary>ActorType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ActorType
        {
            ProjectAddress = 1,
        }

        /// <summary>Actuals groups the enums below.</summary>
        public static class Actuals
        {
            /// <summary>NumberGenerationTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum NumberGenerationTypes
            {
                // RemoveNCR logs the NCR and marks its number deleted under it: IsNumberAlreadyUsed reads 71 as the NCR, as CreateNCR logs it.
                NonConformanceQualitySafety = (int)CDBEnumManager.EnumObjectType.NCR,
            }
        }

        /// <summary>AddMailMemberMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum AddMailMemberMode
        {
            TO = 1,
        }

        /// <summary>AddNewFileType values as the callers name them; spellings of one name are aliases.</summary>
        public enum AddNewFileType
        {
            ManualFile = 1,
        }

        /// <summary>AddressBook groups the enums below and the numbers callers read from it directly.</summary>
        public static class AddressBook
        {
            public const string EMAIL_ADDRESS = "EMAIL_ADDRESS";
            /// <summary>Types values as the callers name them; spellings of one name are aliases.</summary>
            public enum Types
            {
                CLIENT_CONTACT = 1,
                EMPLOYEE = 2,
            }
        }

        /// <summary>AddUpdateDelete values as the callers name them; spellings of one name are aliases.</summary>
        public enum AddUpdateDelete
        {
            Add = 1,
            Delete = 2,
            Update = 3,
        }

        /// <summary>AddUpdateDeleteReOpen values as the callers name them; spellings of one name are aliases.</summary>
        public enum AddUpdateDeleteReOpen
        {
            Add = 1,
            Undefined = 0,
        }

        /// <summary>Adjustment groups the enums below.</summary>
        public static class Adjustment
        {
            /// <summary>Design values as the callers name them; spellings of one name are aliases.</summary>
            public enum Design
            {
            }
        }

        /// <summary>Admin values as the callers name them; spellings of one name are aliases.</summary>
        public enum Admin
        {
            GetSecurityConditionSingle = 1,
            User_Security = 2,
        }

        /// <summary>Administration groups the enums below and the numbers callers read from it directly.</summary>
        public static class Administration
        {
            public const int CR_REASSIGNMENT_MAIL_FAIL = 1;
            /// <summary>SubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubOperations
            {
                ePermittedUserLoginNames = 1,
            }
        }

        /// <summary>AdministrationSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum AdministrationSQL
        {
            GET_PROJECT_SETTINGS_FOR_ORDER_ID = 1,
            GET_RESOURCE_BOOKING_DETAILS_GROUP = 2,
            GET_RESOURCE_BOOKING_DETAILS_INDIVIDUAL = 3,
        }

        /// <summary>AdministrationSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum AdministrationSQLs
        {
            S_GBL_NON_GBL_REV_SERIES = 1,
            S_LCS_BY_LCS_ID = 2,
            S_ORDER_REV_NO_BY_INDEX = 3,
        }

        /// <summary>AdminSQLIds values as the callers name them; spellings of one name are aliases.</summary>
        public enum AdminSQLIds
        {
            GET_CHECKBOX_DEFAULTS = 1,
            GET_PERSONAL_FOLDER_DETAILS = 2,
            GET_SERVER_VAULT_PATH = 3,
        }

        /// <summary>AdminUser values as the callers name them; spellings of one name are aliases.</summary>
        public enum AdminUser
        {
            ADMIN = 1,
            SYSTEM = 2,
        }

        /// <summary>AgendaMeetingStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum AgendaMeetingStatus
        {
            Approved = Meeting.MeetingStatus.APPROVED,
        }

        /// <summary>Angular values as the callers name them; spellings of one name are aliases.</summary>
        public enum Angular
        {
        }

        /// <summary>AppBom values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppBom
        {
            public const int CAN_ADD = 1;
            public const int CAN_BYPASS = 2;
            public const int CAN_COMPLETE = 3;
            public const int CAN_DELETE = 4;
            public const int CAN_EDIT = 5;
            public const int CAN_PRINT = 6;
            public const int CAN_REASSIGN_RESOURCES = 7;
            public const int CAN_REDIRECT = 8;
            public const int CAN_REGRET = 9;
            public const int CAN_START_WORKFLOW = 10;
        }

        /// <summary>AppEcn values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppEcn
        {
            public const int CAN_ADD = 1;
            public const int CAN_BYPASS = 2;
            public const int CAN_COMPLETE = 3;
            public const int CAN_DELETE = 4;
            public const int CAN_EDIT = 5;
            public const int CAN_REASSIGN_RESOURCES = 6;
            public const int CAN_REDIRECT = 7;
            public const int CAN_START_WORKFLOW = 8;
        }

        /// <summary>AppEcr values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppEcr
        {
            public const int CAN_ADD = 1;
            public const int CAN_BYPASS = 2;
            public const int CAN_COMPLETE = 3;
            public const int CAN_DELETE = 4;
            public const int CAN_EDIT = 5;
            public const int CAN_REASSIGN_RESOURCES = 6;
            public const int CAN_REDIRECT = 7;
            public const int CAN_START_WORKFLOW = 8;
        }

        /// <summary>Application values as the callers name them; spellings of one name are aliases.</summary>
        public enum Application
        {
        }

        /// <summary>ApplicationConfiguration groups the enums below.</summary>
        public static class ApplicationConfiguration
        {
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                GET_OPERATION_DETAILS_FOR_MEETING_INVITATION = 1,
            }
        }

        /// <summary>ApplicationErrors values as the callers name them; spellings of one name are aliases.</summary>
        public enum ApplicationErrors
        {
            EXCEPTION_CUSTOM = 1,
        }

        /// <summary>ApplicationMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum ApplicationMessage
        {
            NULL_INPUT = 1,
        }

        /// <summary>ApplicationMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum ApplicationMessages
        {
            UNKNOWNERROR = 1,
        }

        /// <summary>ApplicationMetrics groups the enums below.</summary>
        public static class ApplicationMetrics
        {
            /// <summary>TableKey values as the callers name them; spellings of one name are aliases.</summary>
            public static class TableKey
            {
                public const string WBS_DETAILS = "WBS_DETAILS";
            }
        }

        /// <summary>ApplicationModules values as the callers name them; spellings of one name are aliases.</summary>
        public enum ApplicationModules
        {
            mMessageBank = 1,
        }

        /// <summary>ApplicationProcessStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum ApplicationProcessStatus
        {
            Success = 1,
        }

        /// <summary>ApplicationProperty values as the callers name them; spellings of one name are aliases.</summary>
        public enum ApplicationProperty
        {
        }

        /// <summary>Applications values as the callers name them; spellings of one name are aliases.</summary>
        public enum Applications
        {
            DOCUMENT = 1,
        }

        /// <summary>ApplyChangesToAllProjectsFun values as the callers name them; spellings of one name are aliases.</summary>
        public enum ApplyChangesToAllProjectsFun
        {
            YES = 1,
        }

        /// <summary>ApplySameCode values as the callers name them; spellings of one name are aliases.</summary>
        public enum ApplySameCode
        {
            ApplySame = 1,
        }

        /// <summary>AppMDR values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppMDR
        {
            public const int CAN_COMPLETE = 1;
            public const int CAN_EDIT = 2;
            public const int CAN_VIEW = 3;
        }

        /// <summary>AppMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum AppMessages
        {
            Invalid_Parameters = 9,
            No_Accessible_Records = 15,
            Password_Expired = 3,
            Password_Match_Failed = 4,
            Unhandled_Error = 5,
        }

        /// <summary>AppOperationDashboard values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppOperationDashboard
        {
            public const int CAN_SUBMIT = 1;
        }

        /// <summary>AppPart values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppPart
        {
            public const int CAN_ADD = 1;
            public const int CAN_COMPLETE = 2;
            public const int CAN_DELETE = 3;
            public const int CAN_EDIT = 4;
            public const int CAN_VIEW = 5;
        }

        /// <summary>AppPi values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppPi
        {
            public const int CAN_COMPLETELVE = 1;
            public const int CAN_SUBMIT = 2;
        }

        /// <summary>ApprovalOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum ApprovalOperations
        {
            TIMERQ = 1,
        }

        /// <summary>ApprovalStage values as the callers name them; spellings of one name are aliases.</summary>
        public enum ApprovalStage
        {
            MANUAL_APPROVAL_INTIATED = 1,
            ONLINE_APPROVAL = 2,
        }

        /// <summary>AppSecCompanies values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppSecCompanies
        {
            public const int CAN_ADD = 1;
            public const int CAN_COMPLETE = 2;
            public const int CAN_DELETE = 3;
            public const int CAN_EDIT = 4;
            public const int EDIT_PROJECT = 5;
        }

        /// <summary>AppSecDocument values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppSecDocument
        {
            public const int CAN_ADD = 1;
            public const int CAN_BYPASS = 2;
            public const int CAN_COMPLETE = 3;
            public const int CAN_DELETE = 4;
            public const int CAN_EDIT_VERSION = 5;
            public const int CAN_REASSIGN_RESOURCES = 6;
            public const int CAN_REDIRECT = 7;
            public const int CAN_START_WORKFLOW = 8;
            public const int CAN_VIEW_VERSION = 9;
        }

        /// <summary>AppSecFile values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppSecFile
        {
            public const int CAN_ADD = 1;
            public const int CAN_COMPLETE = 2;
            public const int CAN_DELETE = 3;
            public const int CAN_EDIT = 4;
        }

        /// <summary>AppSecProjects values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppSecProjects
        {
            public const int CAN_ADD = 1;
            public const int CAN_COMPLETE = 2;
            public const int CAN_DELETE = 3;
            public const int CAN_EDIT = 4;
        }

        /// <summary>AppSecProjects2 values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppSecProjects2
        {
            public const int EDIT_WBS = 1;
        }

        /// <summary>AppSecRoles values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppSecRoles
        {
            public const int CAN_ADD = 1;
            public const int CAN_COMPLETE = 2;
            public const int CAN_DELETE = 3;
            public const int CAN_EDIT = 4;
        }

        /// <summary>AppSecTransmittal values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppSecTransmittal
        {
            public const int CAN_ADD = 1;
            public const int CAN_BYPASS = 2;
            public const int CAN_COMPLETE = 3;
            public const int CAN_DELETE = 4;
            public const int CAN_EDIT = 5;
            public const int CAN_REASSIGN_RESOURCES = 6;
            public const int CAN_REDIRECT = 7;
            public const int CAN_START_WORKFLOW = 8;
        }

        /// <summary>AppSecUsers values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppSecUsers
        {
            public const int CAN_ADD = 1;
            public const int CAN_COMPLETE = 2;
            public const int CAN_DELETE = 3;
            public const int CAN_EDIT = 4;
        }

        /// <summary>AppSourceId values as the callers name them; spellings of one name are aliases.</summary>
        public enum AppSourceId
        {
            CMS = 1,
        }

        /// <summary>AppSqaudcheck values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppSqaudcheck
        {
            public const int CAN_ADD = 1;
            public const int CAN_COMPLETE = 2;
            public const int CAN_DELETE = 3;
            public const int CAN_EDIT = 4;
            public const int CAN_MODERATOR = 5;
        }

        /// <summary>AppStandardFile values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppStandardFile
        {
            public const int CAN_ADD = 1;
            public const int CAN_COMPLETE = 2;
            public const int CAN_DELETE = 3;
            public const int CAN_EDIT = 4;
        }

        /// <summary>AppTaskCode values as the callers name them; spellings of one name are aliases.</summary>
        public static class AppTaskCode
        {
            public const int CAN_ADD = 1;
            public const int CAN_ADMIN_TIME_LOGS = 2;
            public const int CAN_DELETE = 3;
            public const int CAN_EDIT = 4;
            public const int CAN_MANAGE_TASKCODE = 5;
            public const int CAN_VIEW = 6;
        }

        /// <summary>AssetManagement values as the callers name them; spellings of one name are aliases.</summary>
        public enum AssetManagement
        {
            TENDER_DTL = 1,
            TENDER_ID = 2,
        }

        /// <summary>Assistance groups the enums below.</summary>
        public static class Assistance
        {
            /// <summary>SQLBoolean values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLBoolean
            {
                TRUE = 1,
            }
        }

        /// <summary>AssociatedDataType values as the callers name them; spellings of one name are aliases.</summary>
        public enum AssociatedDataType
        {
            Attachment = 1,
            ClientComment = (int)Document.AssociationType.CUSTOMER_COMMENTS,
            Comment = 3,
            HistoricalData = 4,
            Link = 5,
            NativeFile = 6,
            RefferedDocTitle = 7,
            RequestForInfo = 8,
        }

        /// <summary>AssociatedDocType values as the callers name them; spellings of one name are aliases.</summary>
        public enum AssociatedDocType
        {
            // ReplaceAssoDocument hands a duplicate's row to UpdateAssoDocumentWithLatest, which reads its ASSO_TYPE as a reference link (Document.AssociationTypes).
            DUPLICATE = Document.AssociationTypes.Reference,
            INPUT = 2,
            INTERNAL_EXTERNAL = 3,
        }

        /// <summary>Association groups the enums below and the numbers callers read from it directly.</summary>
        public static class Association
        {
            public const int AF_ADDITIONAL_FILE = 1;
            public const int AF_COMMENTS = 2;
            public const int AF_CORRESPONDENCE = 3;
            public const int AF_DISCOUTING = 4;
            public const int AF_GENERIC = 5;
            public const int AF_NORMAL = 6;
            public const int AF_TRANSMITTAL = 7;
            /// <summary>AssociationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum AssociationType
            {
                Spector = 1,
            }
            /// <summary>LinkObjects values as the callers name them; spellings of one name are aliases.</summary>
            public enum LinkObjects
            {
                Document = 1,
            }
        }

        /// <summary>Associations values as the callers name them; spellings of one name are aliases.</summary>
        public enum Associations
        {
            Adhoc = 1,
            CollaborationAttachment = 2,
            DocumentAttachment = 3,
            Main = 4,
            Main_In = 5,
            Note = 6,
            Supporting = 7,
            Supporting_In = 8,
        }

        /// <summary>AttachmentOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum AttachmentOperation
        {
            New = 1,
            Replaced = 2,
        }

        /// <summary>AttachmentStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum AttachmentStatus
        {
            FAILED = 1,
            TEMP_UPLOADED = 2,
            UPLOADED = 3,
        }

        /// <summary>Attributes groups the enums below.</summary>
        public static class Attributes
        {
            /// <summary>MessageIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageIndex
            {
                Custom_Message = 1,
                Mandatory_Attribute_Missing = 2,
            }
        }

        /// <summary>AuditAction values as the callers name them; spellings of one name are aliases.</summary>
        public enum AuditAction
        {
            Update = 1,
        }

        /// <summary>AuditChange values as the callers name them; spellings of one name are aliases.</summary>
        public enum AuditChange
        {
            StatusChange = 1,
        }

        /// <summary>AuditLogMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum AuditLogMode
        {
            WEB = 1,
        }

        /// <summary>AuditLogOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum AuditLogOperation
        {
            UPDATE = 1,
        }

        /// <summary>AuditSubtype values as the callers name them; spellings of one name are aliases.</summary>
        public enum AuditSubtype
        {
            Create = 1,
            Delete = 2,
        }

        /// <summary>AuditType values as the callers name them; spellings of one name are aliases.</summary>
        public enum AuditType
        {
            ColumnUpdate = 1,
            DeleteRow = 2,
            FIELD_UPDATE = 3,
            INSERT = 4,
            NewRow = 5,
            UPDATE = 6,
        }

        /// <summary>AUTH_METHOD values as the callers name them; spellings of one name are aliases.</summary>
        public enum AUTH_METHOD
        {
            // CMaster.ValidateUpdateUser reads the origin's AUTHENTICATION_METHOD as 0 in the same OTP check.
            Two_Factor_Authentication = 0,
        }

        /// <summary>AUTH_MODE values as the callers name them; spellings of one name are aliases.</summary>
        public enum AUTH_MODE
        {
            // CMaster.ValidateUpdateUser reads AUTHENTICATION_MODE as 2 where a one-time password is asked.
            OTP = 2,
        }

        /// <summary>AuthenticatedObjectType values as the callers name them; spellings of one name are aliases.</summary>
        public enum AuthenticatedObjectType
        {
            ADAPTER = 1,
        }

        /// <summary>AUTHENTICATION values as the callers name them; spellings of one name are aliases.</summary>
        public enum AUTHENTICATION
        {
            AUTHENTICATE_USER_LOGIN_BY_EMAIL = 1,
            AUTHENTICATE_USER_LOGIN_BY_EMAIL_AND_MOBILE_NO = 2,
            AUTHENTICATE_USER_LOGIN_BY_MOBILE_NO = 3,
            RETRIEVE_USER_PROFILE_DETAIL = 4,
            VALIDATE_WRENCH_MAIN_SETTINGS = 5,
        }

        /// <summary>AuthenticationAllfactors values as the callers name them; spellings of one name are aliases.</summary>
        public enum AuthenticationAllfactors
        {
            DATABASE = 1,
        }

        /// <summary>AuthenticationType values as the callers name them; spellings of one name are aliases.</summary>
        public enum AuthenticationType
        {
            OID_AND_SMS_OTP = 1,
        }

        /// <summary>AuthModes values as the callers name them; spellings of one name are aliases.</summary>
        public enum AuthModes
        {
            // The AUTHENTICATION_MODE of a one-time password, as CMaster.ValidateUpdateUser and CAccessControl.Login read it (2).
            SMS_OTP = 2,
        }

        /// <summary>AutoCorrect groups the enums below.</summary>
        public static class AutoCorrect
        {
            /// <summary>RuleType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RuleType
            {
                ForeignKey = 1,
            }
        }

        /// <summary>AutoEvents values as the callers name them; spellings of one name are aliases.</summary>
        public enum AutoEvents
        {
            DateChange = 1,
        }

        /// <summary>AutoMailTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum AutoMailTypes
        {
            Scheduler = 1,
        }

        /// <summary>AutoScheduleFor values as the callers name them; spellings of one name are aliases.</summary>
        public enum AutoScheduleFor
        {
            Predecessor = 1,
        }

        /// <summary>AutoTaskProperties values as the callers name them; spellings of one name are aliases.</summary>
        public enum AutoTaskProperties
        {
            Property = 1,
        }
        /// <summary>AuditActions: the action a log entry records (CTools.AuditChange); Modified is Update.</summary>
        public enum AuditActions
        {
            Insert = 1,
            Update = 2,
            Delete = 3,
            Modified = Update,
        }
    }
}
