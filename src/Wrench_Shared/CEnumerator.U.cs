using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>UDF values as the callers name them; spellings of one name are aliases.</summary>
        public enum UDF
        {
            GET_FIELDS_LIST = 1,
        }

        /// <summary>UIAccessibility values as the callers name them; spellings of one name are aliases.</summary>
        public enum UIAccessibility
        {
            PRIVATE = 2,
        }

        /// <summary>UICustomization groups the enums below.</summary>
        public static class UICustomization
        {
            /// <summary>Accessibility values as the callers name them; spellings of one name are aliases.</summary>
            public enum Accessibility
            {
                Global = 1,
                User = 2,
                User_For_Multiple_Object = 3,
            }
            /// <summary>ActionTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ActionTypes
            {
                CHANGE_POSITION = 2,
                CREATE = 1,
                INSERT = 3,
                UPDATE = 4,
            }
            /// <summary>Category values as the callers name them; spellings of one name are aliases.</summary>
            public enum Category
            {
                DetailsUI = 1,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                DEFAULT_VALUE_ID = 1,
                OPERATION_LOG_ID = 2,
                UI_CUSTOMIZED_ITEM_ID = 3,
                UI_FILTER_CRITERIA_ID = 4,
                UI_ID = 5,
                UI_OBJECT_LINK_ID = 6,
                UI_OBJECT_LINKS = UI_OBJECT_LINK_ID,
            }
            /// <summary>ObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectTypes
            {
                COLUMN = 1,
                COMBO = 2,
                EDIT = 3,
                GENERIC_ELEMENT = 4,
                MENU = 5,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                Create = 1,
                Remove = 2,
                Update = 3,
            }
            /// <summary>Priority values as the callers name them; spellings of one name are aliases.</summary>
            public enum Priority
            {
                COLUMN = 1,
                COMBO = 2,
                DEFAULT = 3,
                GENERIC_ELEMENT = 4,
                UI = 5,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                Active = 1,
            }
            /// <summary>UIItemCategory values as the callers name them; spellings of one name are aliases.</summary>
            public enum UIItemCategory
            {
            }
            /// <summary>UIStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum UIStatus
            {
                ACTIVE = 1,
            }
            /// <summary>UIDataOptions (parts of a UI definition a caller asks for) values as the callers name them; spellings of one name are aliases.</summary>
            public enum UIDataOptions
            {
                UI_HEADER_DETAILS = 1,
                UI_ITEM_DETAILS = 2,
                UI_OBJECT_LINKS = 3,
                PARENT_UI_DETAILS = 4,
                UI_ITEM_DEFAULT_VALUES = 5,
                UI_FILTER_CRITERIA = 6,
            }
            /// <summary>UITypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum UITypes
            {
                Page = 1,
            }
            /// <summary>UIItemTypes (UI_ITEM_TYPE) values as the callers name them; spellings of one name are aliases.</summary>
            public enum UIItemTypes
            {
                Container = 1,
            }
            /// <summary>SQLs (SQL bank numbers of UI_CUSTOMIZATION) values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                UI_ITEM_DEFAULT_VALUES_FOR_MULTIROW = 1,
                UI_ITEM_DEFAULT_VALUES_FOR_SINGLEROW = 2,
                UI_FILTER_CRITERIA = 3,
                UI_FILTER_CRITERIA_VALUES = 4,
            }
        }

        /// <summary>UIDevProc values as the callers name them; spellings of one name are aliases.</summary>
        public enum UIDevProc
        {
            DELETE_CUSTOMIZED_UI_ITEM = 1,
            UPDATE_CUSTOMIZED_UI_ITEM = 2,
            UPDATE_CUSTOMIZED_UI_ITEM_BY_ID = 3,
        }

        /// <summary>UIItemTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum UIItemTypes
        {
            Attribute = 1,
        }

        /// <summary>UiMessage_1 values as the callers name them; spellings of one name are aliases.</summary>
        public enum UiMessage_1
        {
            BCGEN_036 = 1,
        }

        /// <summary>UIType values as the callers name them; spellings of one name are aliases.</summary>
        public enum UIType
        {
            CHECK_BOX = 0,
            COMBO_BOX = 1,
        }

        /// <summary>UITypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum UITypes
        {
            Hard = 1,
        }

        /// <summary>Universal values as the callers name them; spellings of one name are aliases.</summary>
        public enum Universal
        {
        }

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int UnknownError = 10;

        /// <summary>UpdateType values as the callers name them; spellings of one name are aliases.</summary>
        public enum UpdateType
        {
            ParentTask = 1,
        }

        /// <summary>UploadStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum UploadStatus
        {
            IN_PROCESS = 1,
            Pending = 2,
            Removed = 3,
            /// <summary>A file whose upload completed (FILE_INDEX.UPLOAD_STATUS), as Release (CTransmittal.ValidateRelease) reads it and AddDocument (CDocument.LinkCorrespondence) writes it.</summary>
            SUCCESS = Document.UploadStatus.Complete,
            UPLOADED = 5,
            Uploaded = UPLOADED,
        }

        /// <summary>User groups the enums below and the numbers callers read from it directly.</summary>
        public static class User
        {
            public const int System = 1;
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                GET_GROUP_COUNT = 1,
                GET_LOGIN_COUNT = 2,
            }
            /// <summary>UserHeaders values as the callers name them; spellings of one name are aliases.</summary>
            public enum UserHeaders
            {
                LOGIN_NAME = 1,
            }
            /// <summary>UserSQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum UserSQL
            {
                GetUserFromUserID = 1,
            }
        }

        /// <summary>USER values as the callers name them; spellings of one name are aliases.</summary>
        public enum USER
        {
            LOGIN_NAME = 1,
            USERDISABLED = 2,
        }

        /// <summary>USER_TYPE values as the callers name them; spellings of one name are aliases.</summary>
        public enum USER_TYPE
        {
            ALL = 1,
            INDIVIDUAL = 2,
        }

        /// <summary>UserAccessType values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserAccessType
        {
            External = 1,
            Internal = 2,
        }

        /// <summary>UserDefMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserDefMessages
        {
            AVAILABILITY_CHECK_PASSED = 1,
            DISALLOW_HOL_OT_TIMELOG = 2,
            DISALLOW_HOL_TIMELOG = 3,
            DISCIPLINE_VALUE_NOT_IN_PROJECT = 4,
            DURATIONCANNT_BE_GREATERTHAN_24H = 5,
            ENDDATE_GREATERTHAN_TODAY = 6,
            EXCEPTION_OCCURED = 7,
            GENO_KEY_PROJECT_MISMATCH = 8,
            GET_USER_CALENDAR = 30190,
            INVALID_ACTIVITY = 10,
            INVALID_ACTIVITY_FOR_PROJECT = 11,
            INVALID_BOOKING_TL = 12,
            INVALID_BOOKING_TLEXISTS = 13,
            INVALID_DISCIPLINECODE = 14,
            INVALID_DURATION = 15,
            INVALID_DURATION_UPDATE = 16,
            INVALID_FUTURE_TIMELOGDATE = 17,
            INVALID_LOGIN = 18,
            INVALID_PROJECT = 19,
            INVALID_ROLECODE = 20,
            INVALID_SUBACTIVITY = 21,
            INVALID_SYSTEM = 22,
            INVALID_TASK = 23,
            INVALID_TASK_ACTIVITY = 24,
            INVALID_TASK_GENO_KEY = 25,
            INVALID_TASK_SYSTEM = 26,
            INVALID_TIMELOGDATE = 27,
            MANDATORY_PROJECT = 28,
            OVERTIME_LIMIT_EXCEED = 29,
            OVERTIME_LIMIT_REACHED = 30,
            PROJECT_DETAILS_NOT_FOUND = 31,
            REVERROR_DIFFERENT_PROJECT = 32,
            REVERROR_INVALID_DOC = 33,
            REVERROR_INVALID_DRLCOMBO = 34,
            REV_NEEDS_DOC_NO = 35,
            ROLE_NOTMAPPED_USER_FOR_PROJ = 36,
            STARTDATE_GREATERTHAN_TODAY = 37,
            SYS_ID_PROJNAME_NOT_MATCH = 38,
            TASKNEEDED = 39,
            TASK_PROJECT_MISMATCH = 40,
            TASK_TOTALDURATION_VALIDATE = 41,
            V_ACTIVITY = 42,
            V_DISCIPLINECODE = 43,
            V_INSUFFICIENT_PERMISSIONS = 44,
            V_INVALID_USER = 45,
            V_PROJECT_REQUIRED_FOR_OTHER_USER = 46,
            V_ROLECODE = 47,
        }

        /// <summary>UserMaintenanceOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserMaintenanceOperation
        {
            GetMultipleUsersOrganisationInfo = 1,
        }

        /// <summary>UserManagerSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserManagerSQL
        {
            USRMGR_GET_USER_DEFAULT_ORG = 1,
        }

        /// <summary>UserMasters values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserMasters
        {
            AuthorizatonPassword = 1,
            LoginPassword = 2,
        }

        /// <summary>UserMgmtQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserMgmtQueries
        {
            GetCompanyIDsByDisplineAndOrigin = 1,
        }

        /// <summary>UserOrigin values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserOrigin
        {
            CLIENT = 1,
            INTERNAL = 2,
            OPERATOR = 3,
            VENDOR = 4,
        }

        /// <summary>UserOrigins values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserOrigins
        {
            CLIENT = 1,
        }

        /// <summary>UserPasswordType values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserPasswordType
        {
            STAMP_PASSWORD = 1,
        }

        /// <summary>UserProperties values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserProperties
        {
            All = 1,
            AuthDetails = 2,
            Costs = 3,
            CustomProperties = 4,
            Groups = 5,
            IncludeCustomProperty = 6,
            IncludePropertyDropDown = 7,
            IncludeValue = 8,
            Information = 9,
            Plants = 10,
            Projects = 11,
            Roles = 12,
            Settings = 13,
        }

        /// <summary>UserRevNotes values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserRevNotes
        {
            Present = 1,
        }

        /// <summary>Users groups the enums below and the numbers callers read from it directly.</summary>
        public static class Users
        {
            public const string LOGIN_NAME = "LOGIN_NAME";
            public const string USER_NAME = "USER_NAME";
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                GetUserIdsFromList = 1,
            }
        }

        /// <summary>UserSecDocumentVersion2 values as the callers name them; spellings of one name are aliases.</summary>
        public static class UserSecDocumentVersion2
        {
            public const int USER_ACCESS_ATTACHMENT = 1;
            public const int USER_ACCESS_CHECKIN_CHECKOUT = 2;
            public const int USER_ACCESS_CLIENT_COMMENTS = 3;
            public const int USER_ACCESS_COMMENT_MARKUP = 4;
            public const int USER_ACCESS_EDIT_TRANSMITTAL_RELEASED = 5;
            public const int USER_ACCESS_REFER_DOCUMENT = 6;
            public const int USER_ACCESS_SPECTER = 7;
            public const int USER_ACCESS_SQUADCHECK = 8;
            public const int USER_ACCESS_VIEW_DOC = 9;
        }

        /// <summary>UserSecMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserSecMode
        {
            // A right's value: CSecurity.GetSecurityAccess reads 1 as allowed and 0 as denied; CSecurity.ManageGenealogySecurity takes DISABLED as not granted.
            DISABLED = 0,
            UNALLOCATED = 2,
        }

        /// <summary>UserSecRoles values as the callers name them; spellings of one name are aliases.</summary>
        public static class UserSecRoles
        {
            public const int USER_ACCESS_LINK = 1;
            public const int USER_ACCESS_REFER = 2;
        }

        /// <summary>UserSecTaskCode values as the callers name them; spellings of one name are aliases.</summary>
        public static class UserSecTaskCode
        {
            public const int CAN_ADD = 1;
            public const int CAN_DELETE = 2;
            public const int CAN_EDIT = 3;
            public const int CAN_VIEW = 4;
        }

        /// <summary>UserSecurity values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserSecurity
        {
            GN_DOC_MAIN_WORK_IN_PROGRESS = 1,
        }

        /// <summary>UserSecUsers values as the callers name them; spellings of one name are aliases.</summary>
        public static class UserSecUsers
        {
            public const int USR_ACCESS = 1;
        }

        /// <summary>UserSide values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserSide
        {
        }

        /// <summary>UserStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserStatus
        {
            Active = 1,
            Present = 2,
        }

        /// <summary>UserType values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserType
        {
            Actionee = 1,
            EmployeeCoLeadOrSecretory = (int)Meeting.MeetingUserTypes.SECRETARY,
            Host = 3,
            Invitee = 4,
            LC_MST = 2,
            Observer = 6,
            QuorumRequired = 7,
        }

        /// <summary>Util values as the callers name them; spellings of one name are aliases.</summary>
        public enum Util
        {
            Exception = 1,
        }

        /// <summary>Utilities_Database groups the enums below.</summary>
        public static class Utilities_Database
        {
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                EXCEPTION_INSERT = 1,
                REQUEST_NOT_VALID = 2,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                LIVE_ENTITY = 1,
            }
        }

        /// <summary>Utilities_Message values as the callers name them; spellings of one name are aliases.</summary>
        public enum Utilities_Message
        {
            ERR_SYSTEM_ERROR = 1,
            ERR_VARCHAR_TO_INT_CONVERSION = 2,
        }

        /// <summary>UtilitiesQuery values as the callers name them; spellings of one name are aliases.</summary>
        public enum UtilitiesQuery
        {
            GetQuery_to_get_the_sp_fieldlist_from_serviceID = 30191,
        }

        /// <summary>UtilitiesSql values as the callers name them; spellings of one name are aliases.</summary>
        public enum UtilitiesSql
        {
            GET_AUTH_MODE_AND_METHOD = 9101,
            GET_AUTH_SETUP_DET = 9102,
            GET_SYSTEM_CONFIG = 9103,
        }

        /// <summary>Utility groups the enums below.</summary>
        public static class Utility
        {
            /// <summary>AuthenticationMethod values as the callers name them; spellings of one name are aliases.</summary>
            public enum AuthenticationMethod
            {
                Email = 1,
            }
            /// <summary>AuthenticationReturnCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum AuthenticationReturnCodes
            {
                Failed = 1,
            }
            /// <summary>AuthenticationStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum AuthenticationStatus
            {
                Authenticated = 1,
            }
            /// <summary>ErrorList values as the callers name them; spellings of one name are aliases.</summary>
            public enum ErrorList
            {
                AssociationTypeNotAvailable = 1,
                AssociationTypeNotAvailableInTransmittal = 2,
                AssocTypeAttachment = 3,
                AssocTypeCount = 4,
                AssocTypeCurrentVersion = 5,
                AssocTypeDataCopy = 6,
                AssocTypeInternalRevision = 7,
                AssocTypeNotDefined = 8,
                AssocTypePDF = 9,
                AssocTypePreviousInternalRevision = 10,
                AssocTypePreviousVersion = 11,
                AssocTypeReference = 12,
                AssocTypeTHCopy = 13,
                CannotCreateLinkWithNoElements = 14,
                DuplicateInformation = 15,
                InputDataSetIsInvalid = 16,
                LinkExpiryDateLessThanPlannedLifeTime = 17,
                LinkNoLongerExists = 18,
                LinkOtpRequiresExternalAccess = 19,
                MissingParemeter = 20,
                ObjectAlreadyLinked = 21,
                SystemExceptionWrapper = 22,
                UnableToFetchLinkDetails = 23,
                UnableToFindObject = 24,
                UnableToUpdateAssociationType = 25,
                UnableToUpdateAssociationTypeInLink = 26,
            }
            /// <summary>SQLQuery values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLQuery
            {
                GetLinksAssociatedWithObject = 1,
                GetLinksAssociatedWithTransmittal = 2,
            }
        }

        /// <summary>UtilityError values as the callers name them; spellings of one name are aliases.</summary>
        public enum UtilityError
        {
            ServerRecordNotFound = 1,
        }

        /// <summary>UtilityString values as the callers name them; spellings of one name are aliases.</summary>
        public enum UtilityString
        {
            DISPLAY_MESSAGE = 1,
            MESSAGE = 2,
            MODULE_ID_CODE = 3,
        }

        /// <summary>UtilityViewUsage values as the callers name them; spellings of one name are aliases.</summary>
        public enum UtilityViewUsage
        {
            GRID_VIEW = 1,
            TABLE_SCHEMA = 2,
        }

        /// <summary>UtilsMessageCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum UtilsMessageCodes
        {
            INVALID_PARAMETER = 1,
        }

        /// <summary>Kinds of user group whose members are tracked on a correspondence (a document's own group, a child sent out).</summary>
        public enum UserGroup
        {
            Group_Document = 1,
            Group_ChildOut = 2,
        }
    }
}
