using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Gantt values as the callers name them; spellings of one name are aliases.</summary>
        public enum Gantt
        {
        }

        /// <summary>Genealogy groups the enums below and the numbers callers read from it directly.</summary>
        public static class Genealogy
        {
            public const int CHANGE_MGMT = 1;
            public const int DELETE_BOOKGROUPING = 30001;
            public const int DELETE_CONTRACT_GENO_MAPPING = 3;
            public const int DELETE_DEALENTRY_REFAIL = 4;
            public const int DELETE_MATERIAL_GENEALOGY = 5;
            public const int DELETE_WRENCHBACKGROUNDSETTINGDATA = 30002;
            public const string GENO_KEY = "GENO_KEY";
            public const int GET_GENEALOGY_BY_GENO_KEY = 8;
            public const int GET_LEVELNAME_BY_GENO_KEY = 9;
            public const int INVALID_GENEALOGY_GENO_KEY = 10;
            public const int INVALID_LEVELDESCRIPTION_GENO_KEY = 11;
            /// <summary>DefaultColumns values as the callers name them; spellings of one name are aliases.</summary>
            public enum DefaultColumns
            {
                COUNT = 1,
            }
            /// <summary>Links values as the callers name them; spellings of one name are aliases.</summary>
            public enum Links
            {
                GenoMaintainer = 1,
            }
            /// <summary>MessageIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageIndex
            {
                NoGenealogyFound = 1,
            }
            /// <summary>Objects values as the callers name them; spellings of one name are aliases.</summary>
            public enum Objects
            {
                // GENEALOGY.OBJECT of a document node: 0, as ValidateCreateTask's literal reads it (part 2 there too).
                Document = 0,
                Part = 2,
                Task = 3,
            }
        }

        /// <summary>GENEALOGY_mapper values as the callers name them; spellings of one name are aliases.</summary>
        public enum GENEALOGY_mapper
        {
            GENO_KEY = 1,
            LEVEL_NUMBER = 2,
            OBJECT = 3,
        }

        /// <summary>GenealogyEdit values as the callers name them; spellings of one name are aliases.</summary>
        public static class GenealogyEdit
        {
            public const int CHECK_IF_PATTERN_EXISTS = 1;
            public const int GENOLIFECYCLEUPDATE = 2;
            public const int GN_UPDATE = 3;
        }

        /// <summary>GenealogyMsg values as the callers name them; spellings of one name are aliases.</summary>
        public enum GenealogyMsg
        {
            INVALID_GENOKEY = 1,
        }

        /// <summary>GenealogyProcedureId values as the callers name them; spellings of one name are aliases.</summary>
        public enum GenealogyProcedureId
        {
            GetGenealogyAccessType = 1,
            InheritOrExtendSecurityDetails = 2,
        }

        /// <summary>GenealogyProcessIds groups the enums below.</summary>
        public static class GenealogyProcessIds
        {
            /// <summary>GenealogyManage values as the callers name them; spellings of one name are aliases.</summary>
            public enum GenealogyManage
            {
                GET_GENO_GROUPS = 1,
                GET_GENO_USERS = 30076,
            }
        }

        /// <summary>GenealogySQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum GenealogySQLs
        {
            Genealogy_Count_Of_GenoKeys_On_Move = 1,
            Genealogy_Nodes_For_PreValid = 2,
            Genealogy_POR_And_Date = 3,
        }

        /// <summary>GenealogyValidationMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum GenealogyValidationMessages
        {
            GENO_NOT_FOUND = 1,
            INHR_CUST_PROP = 2,
            INHR_EXTEND_SETTING_FAILED = 3,
        }

        /// <summary>General groups the enums below.</summary>
        public static class General
        {
            /// <summary>CorrSource values as the callers name them; spellings of one name are aliases.</summary>
            public enum CorrSource
            {
                Email = 1,
                SCN = 2,
            }
            /// <summary>Error values as the callers name them; spellings of one name are aliases.</summary>
            public enum Error
            {
                DataRequired = 1,
            }
            /// <summary>Errors values as the callers name them; spellings of one name are aliases.</summary>
            public enum Errors
            {
                DBMANAGER_EXECUTION_FAIL = 1,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                InvalidInputData = 1,
                NO_DATA_EXISTS = 2,
                StatusOfTheDocument = 3,
                // 4 is Workflow.Messages.MANDATORY_INFO_MISSING, which CWorkBreakdownStructure.SendMailTaskSchedule also asks of BizLogic: this one takes a number of its own.
                UNHANDLED = 99,
                ValidateDataSetProcess = 5,
            }
            /// <summary>SQLNames values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLNames
            {
                GetChecklistTypeDetail = 1,
            }
            /// <summary>Module values (the type of a server, SERVER_MST.SERVER_TYPE) as the callers name them.</summary>
            public enum Module
            {
                CENTRAL_SERVER = 1,
            }
        }

        /// <summary>GENERAL values as the callers name them; spellings of one name are aliases.</summary>
        public enum GENERAL
        {
            UNABLE_TO_FETCH_DATA = 1,
            UNABLE_TO_UPDATE_DATA = 2,
        }

        /// <summary>GeneralMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum GeneralMessages
        {
            Exception = 1,
            FutureTimelogNotAllowed = 2,
            InvalidApprovalSetting = 3,
            InvalidApprovalStatus = 4,
            InvalidTimeLog = 5,
            InvoiceValidationError = 6,
            TimesheetAlreadyRejected = 7,
        }

        /// <summary>GeneralResources values as the callers name them; spellings of one name are aliases.</summary>
        public enum GeneralResources
        {
            CRITICAL_EXCEPTION = 1,
            NO_DATA_AVAILABLE_FOR_GIVEN_CRITERIA = 2,
            NO_RECORDS_RETRIEVED_BY_ID = 3,
            OPERATION_FAILED = 4,
            PARAM_VALUE_ERROR = 5,
        }

        /// <summary>GenerateFormat values as the callers name them; spellings of one name are aliases.</summary>
        public enum GenerateFormat
        {
            DN = 1,
        }

        /// <summary>Generic groups the enums below and the numbers callers read from it directly.</summary>
        public static class Generic
        {
            public const int ErrorNoRecordsFound = 1;
            public const int ExceptionOccured = 2;
            public const int GetSentItems = 3;
            public const int GetStageObjectReferenceDetailsForAMove = 4;
            public const int GetWFRunStageResources = 5;
            public const int ParametersMismatch = 6;
            /// <summary>ProcessId values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProcessId
            {
                UI = 1,
            }
        }

        /// <summary>GENERIC values as the callers name them; spellings of one name are aliases.</summary>
        public enum GENERIC
        {
            AUTHENTICATE_APPLICATION_LOGIN = 1,
            AUTHENTICATION_ERROR = 2,
            FIRST_TIME_VERIFY_PRIVACY_POLICY = 3,
            LOGIN_NAME_NOT_FOUND = 4,
            LOGIN_NAME_OR_PSW_INCORRECT = 5,
            PRIVACY_POLICY_VERSION_IS_DIFFERENT = 6,
            SYSTEM_USER_LOGIN_NOT_ALLOWED = 7,
            UNSUCCESS_VALID_LOGIN = 8,
        }

        /// <summary>GenericApp groups the enums below.</summary>
        public static class GenericApp
        {
            /// <summary>ExtractionDetails values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExtractionDetails
            {
            }
        }

        /// <summary>GenericErrorMessageID values as the callers name them; spellings of one name are aliases.</summary>
        public enum GenericErrorMessageID
        {
            GeneralError = 1,
        }

        /// <summary>GenericFlow values as the callers name them; spellings of one name are aliases.</summary>
        public enum GenericFlow
        {
        }

        /// <summary>GenericMasters values as the callers name them; spellings of one name are aliases.</summary>
        public enum GenericMasters
        {
            ATTACHEMENT_FORMAT = 1,
            CAPTURE_WF_TEAM = 2,
            COMMENT_ATTCHMENT_TYPE = 3,
            RULE_CATEGORY = 4,
            TRANSACTION_NATURE = 5,
            TZ_DL_FLAG = 6,
        }

        /// <summary>GenericMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum GenericMessages
        {
            INSIDE_EXCEPTION = 1,
            NullOrEmptyFilter = 2,
        }

        /// <summary>GenericStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum GenericStatus
        {
            SENT = 1,
        }

        /// <summary>GENLOVLOVs groups the enums below.</summary>
        public static class GENLOVLOVs
        {
            /// <summary>TimeLogStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum TimeLogStatus
            {
                Draft = 1,
                ReSubmission = 2,
            }
        }

        /// <summary>GENLOVType values as the callers name them; spellings of one name are aliases.</summary>
        public enum GENLOVType
        {
            TimeLogStatus = 1,
        }

        /// <summary>GET_ORIGIN_WISE_SNAGSTATUS_COUNT_Q values as the callers name them; spellings of one name are aliases.</summary>
        public enum GET_ORIGIN_WISE_SNAGSTATUS_COUNT_Q
        {
            INT_GET_SNAG_LIST_STATUS_COUNT_CONTRACTOR = 4,
            INT_GET_SNAG_LIST_STATUS_ORIGIN_CODE = 5,
        }

        /// <summary>GET_SNAGLIST_STATUS_COUNT_Q values as the callers name them; spellings of one name are aliases.</summary>
        public enum GET_SNAGLIST_STATUS_COUNT_Q
        {
            INT_GET_SNAGLIST_STATUS_CONTRACTOR = 1,
            INT_GET_SNAGLIST_STATUS_INTERNAL = 2,
            INT_GET_SNAGLIST_STATUS_ONLYASSIGNEDSNAG = 3,
        }

        /// <summary>Number of an XAMW_BIZ query (Bank/XAMW_BIZ).</summary>
        public const int GetCalendarMaster = 6;

        /// <summary>Number of an XAMW_BIZ query (Bank/XAMW_BIZ).</summary>
        public const int GetExistLinkIdFromWF = 11;

        /// <summary>Number of an XAMW_BIZ query (Bank/XAMW_BIZ).</summary>
        public const int GetExistStageIdFromWF = 10;

        /// <summary>Number of an XAMW_BIZ query (Bank/XAMW_BIZ).</summary>
        public const int GetExistWFId = 9;

        /// <summary>Number of an XAMW_BIZ query (Bank/XAMW_BIZ).</summary>
        public const int GetExistWFTeamId = 8;

        /// <summary>Number of an XAMW_BIZ query (Bank/XAMW_BIZ).</summary>
        public const int GetListOfInvalideUsers = 3;

        /// <summary>Number of an XAMW_BIZ query (Bank/XAMW_BIZ).</summary>
        public const int GetListOfInvalideUsersCalendar = 4;

        /// <summary>Number of an XAMW_BIZ query (Bank/XAMW_BIZ).</summary>
        public const int GetListOfWrongGroup = 5;

        /// <summary>GetNextIdCalledFrom values as the callers name them; spellings of one name are aliases.</summary>
        public enum GetNextIdCalledFrom
        {
            CreateLineItem = 1,
        }

        /// <summary>Number of an XAMW_BIZ query (Bank/XAMW_BIZ).</summary>
        public const int GetWorkOriginMaster = 7;

        /// <summary>Gibraltar values as the callers name them; spellings of one name are aliases.</summary>
        public enum Gibraltar
        {
            ERROR_COMPLETING_TASK = 1,
            ERROR_MOVING_DOCUMENT = 2,
            GENERAL_EXCEPTION = 3,
            REV_SERIES_NOT_DEFINED = 4,
            TRANSMITTAL_DETAILS_NOT_AVAILABLE = 5,
            TRANSMITTAL_RELEASE_ERROR = 6,
        }

        /// <summary>GlobalOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum GlobalOperation
        {
            Finish = 1,
            ManagerReAssign = 2,
            Offhold = 3,
            Onhold = 4,
            OnHoldCompleted = 5,
            Redirected = 6,
            StageProcessUpdate = 7,
            Start = 8,
        }

        /// <summary>GLOVER_BOOKS values as the callers name them; spellings of one name are aliases.</summary>
        public enum GLOVER_BOOKS
        {
            CREATE_DATABASE = 1,
        }

        /// <summary>GoldEdge values as the callers name them; spellings of one name are aliases.</summary>
        public enum GoldEdge
        {
            CheckCustomProperties = 1,
        }

        /// <summary>GRCMasterTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum GRCMasterTypes
        {
            Intrusive = 1,
        }

        /// <summary>Group groups the enums below.</summary>
        public static class Group
        {
            /// <summary>GroupSQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum GroupSQL
            {
                GetGroupFromGroupID = 1,
            }
        }

        /// <summary>GrpUserSecCompanies4 values as the callers name them; spellings of one name are aliases.</summary>
        public static class GrpUserSecCompanies4
        {
            public const int CAN_ADD = 1;
            public const int CAN_APPROVE = 2;
            public const int CAN_DELETE = 3;
            public const int CAN_EDIT = 4;
            public const int CAN_MANAGE_SECURITY = 5;
            public const int CAN_VIEW = 6;
        }

        /// <summary>GrpUserSecDocumentVersion values as the callers name them; spellings of one name are aliases.</summary>
        public static class GrpUserSecDocumentVersion
        {
            public const int CAN_ADD = 1;
            public const int CAN_ADD_COMMENTS_MARKUPS = 2;
            public const int CAN_ADD_RELATED_FILES = 3;
            public const int CAN_APPROVE_CHANGE = 4;
            public const int CAN_APPROVE_PRINT_REQUEST = 5;
            public const int CAN_APPROVE_SCAN_REQUEST = 6;
            public const int CAN_BYPASS = 7;
            public const int CAN_CANCEL_OTHERS_CHECKOUT = 8;
            public const int CAN_CONVERTTO_PDF = 9;
            public const int CAN_COPY_TRANSREL_WFCOMP = 10;
            public const int CAN_COPY_WIP = 11;
            public const int CAN_DELETE = 12;
            public const int CAN_EDIT = 13;
            public const int CAN_EDIT_TRANSMITTAL_RELEASED = 14;
            public const int CAN_EDIT_WORKFLOW_COMPLETED = 15;
            public const int CAN_EDIT_WORK_IN_PROGRESS = 16;
            public const int CAN_HANDLE_OBSOLETE = 17;
            public const int CAN_HANDLE_OLD_REV = 18;
            public const int CAN_HANDLE_PR = 19;
            public const int CAN_HANDLE_SR = 20;
            public const int CAN_MANAGE_SECURITY = 21;
            public const int CAN_OBSOLETE = 22;
            public const int CAN_PRINT_TRANSREL_WFCOMP = 23;
            public const int CAN_PRINT_WIP = 24;
            public const int CAN_RAISE_CHANGE = 25;
            public const int CAN_REASSIGN_RESOURCES = 26;
            public const int CAN_REDIRECT = 27;
            public const int CAN_RELEASE = 28;
            public const int CAN_REPLACE_REMOVE_MARKUPS_COMMENTS = 29;
            public const int CAN_REPLACE_REMOVE_RELATED_FILES = 30;
            public const int CAN_REVOKE = 31;
            public const int CAN_SEND_PRINT_REQUEST = 32;
            public const int CAN_SEND_SCAN_REQUEST = 33;
            public const int CAN_STAMP = 34;
            public const int CAN_START_WORKFLOW = 35;
            public const int CAN_UPDATE_APP_STAT_CODE = 36;
            public const int CAN_UPDATE_INT_APP_STAT_CODE = 37;
            public const int CAN_VIEW = 38;
            public const int CAN_VIEW_COMMENTS_MARKUPS = 39;
            public const int CAN_VIEW_RELATED_FILES = 40;
            public const int CAN_VIEW_SPECTOR = 41;
            public const int CAN_VIEW_TRANSMITTAL_RELEASED = 42;
            public const int CAN_VIEW_WORK_IN_PROGRESS = 43;
            public const int CAN_VIEW_WORKLOW_COMPLETED = 44;
        }

        /// <summary>GrpUserSecRoles3 values as the callers name them; spellings of one name are aliases.</summary>
        public static class GrpUserSecRoles3
        {
            public const int CAN_ADD = 1;
            public const int CAN_BYPASS = 2;
            public const int CAN_COPY = 3;
            public const int CAN_DELETE = 4;
            public const int CAN_EDIT = 5;
            public const int CAN_MANAGE_SECURITY = 6;
            public const int CAN_RAISE_CHANGE = 7;
            public const int CAN_REASSIGN_RESOURCES = 8;
            public const int CAN_REDIRECT = 9;
            public const int CAN_START_WORKFLOW = 10;
            public const int CAN_VIEW = 11;
        }

        /// <summary>GrpUserSecSqadCheck values as the callers name them; spellings of one name are aliases.</summary>
        public static class GrpUserSecSqadCheck
        {
            public const int CAN_ADD = 1;
            public const int CAN_DELETE = 2;
            public const int CAN_EDIT = 3;
            public const int CAN_VIEW = 4;
        }

        /// <summary>GrpuserSecTransmittal values as the callers name them; spellings of one name are aliases.</summary>
        public static class GrpuserSecTransmittal
        {
            public const int CAN_ADD = 1;
            public const int CAN_ADD_BOM = 2;
            public const int CAN_APP_REJ_CN_REQUEST_BOM = 3;
            public const int CAN_APP_REJ_CN_REQUEST_PART = 4;
            public const int CAN_APP_REJ_CR_REQUEST_BOM = 5;
            public const int CAN_APP_REJ_CR_REQUEST_PART = 6;
            public const int CAN_APPROVE = 7;
            public const int CAN_BYPASS = 8;
            public const int CAN_COMPLETE_BOM = 9;
            public const int CAN_CREATE_FROM = 10;
            public const int CAN_CREATE_SPECIAL = 11;
            public const int CAN_DELETE = 12;
            public const int CAN_EDIT = 13;
            public const int CAN_EDIT_BOM = 14;
            public const int CAN_FAST_TRACK_REVISE_BOM = 15;
            public const int CAN_FAST_TRACK_REVISE_PART = 16;
            public const int CAN_MANAGE_SECURITY = 17;
            public const int CAN_OBSOLETE = 18;
            public const int CAN_RAISE_CHANGE = 19;
            public const int CAN_REASSIGN_RESOURCES = 20;
            public const int CAN_REDIRECT = 21;
            public const int CAN_REJECT = 22;
            public const int CAN_RELEASE = 23;
            public const int CAN_RELEASE_BOM = 24;
            public const int CAN_REMOVE_BOM = 25;
            public const int CAN_REVISE_BOM = 26;
            public const int CAN_REVOKE = 27;
            public const int CAN_START_WORKFLOW = 28;
            public const int CAN_VIEW_BOM = 29;
            public const int CAN_VIEW_OLD_REVISIONS = 30;
        }

        /// <summary>GrpUserSecUsers2 values as the callers name them; spellings of one name are aliases.</summary>
        public static class GrpUserSecUsers2
        {
            public const int CAN_ADD = 1;
            public const int CAN_APP_REJ_CN_REQUEST_BOM = 2;
            public const int CAN_APP_REJ_CR_REQUEST_BOM = 3;
            public const int CAN_APPROVE = 4;
            public const int CAN_BYPASS = 5;
            public const int CAN_DELETE = 6;
            public const int CAN_EDIT = 7;
            public const int CAN_FAST_TRACK_REVISE_BOM = 8;
            public const int CAN_RAISE_CHANGE = 9;
            public const int CAN_REASSIGN_RESOURCES = 10;
            public const int CAN_REDIRECT = 11;
            public const int CAN_RELEASE = 12;
            public const int CAN_START_WORKFLOW = 13;
            public const int CAN_VIEW = 14;
        }

        /// <summary>GStringMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum GStringMessage
        {
            InvalidGenericStringId = 1,
        }

        /// <summary>GStringSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum GStringSQL
        {
            GetTransValue = 1,
        }
    }
}
