using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>DashBoard groups the enums below.</summary>
        public static class DashBoard
        {
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                NOMINAL = 1,
            }
        }

        /// <summary>Data groups the enums below and the numbers callers read from it directly.</summary>
        public static class Data
        {
            public const string USER_NAME = "USER_NAME";
            /// <summary>IrmGetMaxLevelOrUsers values as the callers name them; spellings of one name are aliases.</summary>
            public enum IrmGetMaxLevelOrUsers
            {
                MAX_LEVEL = 1,
            }
            /// <summary>IrmRecyclebin values as the callers name them; spellings of one name are aliases.</summary>
            public enum IrmRecyclebin
            {
                USER_DELETED_FOLDER = 1,
                USER_DELETEED_DOC = 2,
            }
            /// <summary>ModuleDetails values as the callers name them; spellings of one name are aliases.</summary>
            public enum ModuleDetails
            {
                BudgetLineItem = 1,
            }
        }

        /// <summary>DataAccessLayer values as the callers name them; spellings of one name are aliases.</summary>
        public enum DataAccessLayer
        {
            DAL_SQLSERVER = 1,
        }

        /// <summary>Database groups the enums below and the numbers callers read from it directly.</summary>
        public static class Database
        {
            public const int CloseConnection = 1;
            public const int OpenConnection = 2;
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                DB_GET_DATA_FAIL = 1,
            }
            /// <summary>Tables: the database table names the callers read fields from.</summary>
            public static class Tables
            {
                public const string UserMstr = "USER_MSTR";
                public const string FileIndex = "FILE_INDEX";
            }
            /// <summary>Param: the column names the callers filter on (MakeParm, GetRowCount, GetFieldValue).</summary>
            public static class Param
            {
                public const string BOQ_ID = "BOQ_ID";
                public const string BOQ_ITEM_ID = "BOQ_ITEM_ID";
                public const string FILE_ID = "FILE_ID";
                public const string LOGIN_NAME = "LOGIN_NAME";
                public const string OBJECT_ID = "OBJECT_ID";
                public const string OBJECT_TYPE = "OBJECT_TYPE";
                public const string ORDER_ID = "ORDER_ID";
                public const string ORDER_SPECIALISATION_ID = "ORDER_SPECIALISATION_ID";
                public const string ORD_AREA_ID = "ORD_AREA_ID";
                public const string SPECIALISATION_ID = "SPECIALISATION_ID";
                public const string USER_ID = "USER_ID";
            }
            /// <summary>Table: the database table names the callers count and read rows of.</summary>
            public static class Table
            {
                public const string BOQ_HDR = "BOQ_HDR";
                public const string BOQ_ITEM_DTL = "BOQ_ITEM_DTL";
                public const string FILE_INDEX = "FILE_INDEX";
                public const string ORDER_AREA = "ORDER_AREA";
                public const string ORDER_MASTER = "ORDER_MASTER";
                public const string ORDER_RESOURCES = "ORDER_RESOURCES";
                public const string ORDER_SPECIALISATION = "ORDER_SPECIALISATION";
                public const string ORDER_SPECIALISATION_AREA = "ORDER_SPECIALISATION_AREA";
                public const string ORDER_SPECIALISATION_ATTACHMENTS = "ORDER_SPECIALISATION_ATTACHMENTS";
                public const string ORDER_SPECIALISATION_RESOURCES = "ORDER_SPECIALISATION_RESOURCES";
                public const string SPECIALISATION_MASTER = "SPECIALISATION_MASTER";
            }
        }

        /// <summary>DatabaseColumn values as the callers name them; spellings of one name are aliases.</summary>
        public enum DatabaseColumn
        {
            CRITERIA_DATA_TYPE = 1,
            CRITERIA_FIELD_NAME = 2,
            CRITERIA_NAME = 3,
            DATA_TYPE = 4,
            FIELD_NAME = 5,
            FIELD_VALUE = 6,
            OBJECT_TYPE = 7,
            OPERATOR = 8,
            PART_NO = 9,
            RANGE_ID = 10,
        }

        /// <summary>DatabaseMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum DatabaseMessages
        {
            eDATABSE_ERROR = 1,
        }

        /// <summary>DatabaseTables groups the enums below.</summary>
        public static class DatabaseTables
        {
            public const string RFI_RECIPIENTS = "RFI_RECIPIENTS";
            public const string USER_MSTR = "USER_MSTR";
            public const string ORDER_RESOURCES = "ORDER_RESOURCES";
            public const string COUNTERS_CHECKLIST = "COUNTERS_CHECKLIST";
            /// <summary>FieldCategory values as the callers name them; spellings of one name are aliases.</summary>
            public enum FieldCategory
            {
            }
        }

        /// <summary>DataContentHandling values as the callers name them; spellings of one name are aliases.</summary>
        public enum DataContentHandling
        {
            GetTransmittalCount = 1,
        }

        /// <summary>DataDictionary groups the enums below.</summary>
        public static class DataDictionary
        {
            /// <summary>SQLCode values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLCode
            {
                FIND_RELATED_TABLE_FOR_SPECIALISATION = 1,
            }
        }

        /// <summary>DataManager groups the enums below.</summary>
        public static class DataManager
        {
            /// <summary>Message values as the callers name them; spellings of one name are aliases.</summary>
            public enum Message
            {
                INVALID_DATA = 1,
            }
        }

        /// <summary>DataModel groups the enums below.</summary>
        public static class DataModel
        {
            /// <summary>Operation values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operation
            {
                Added = 1,
                ClosureUserAdded = 2,
                ClosureUserRemoved = 3,
                NotificationUserAdded = 4,
                NotificationUserRemoved = 5,
                Removed = 6,
            }
        }

        /// <summary>DataObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum DataObjectTypes
        {
            DOCUMENT = 1,
            ORDER = 2,
        }

        /// <summary>DataOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum DataOperation
        {
            ADDROW = 1,
            INSERT = 2,
            REMOVE = 3,
        }

        /// <summary>DataOperationTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum DataOperationTypes
        {
            ADD = 1,
            EDIT = 2,
            REFERENCE_ADD = 3,
        }

        /// <summary>DataSetTableCount values as the callers name them; spellings of one name are aliases.</summary>
        public enum DataSetTableCount
        {
            OneTable = 1,
        }

        /// <summary>DataType values as the callers name them; spellings of one name are aliases.</summary>
        public enum DataType
        {
            STRING = 1,
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>DataTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum DataTypes
        {
            CBool = 1,
            CVarString2 = 4,
            Identifier = 13,
            INT = 14,
            STRING = 19,
            String = STRING,
        }
    }

    public partial class CEnumerator
    {

        /// <summary>DateTimeChangeType values as the callers name them; spellings of one name are aliases.</summary>
        public enum DateTimeChangeType
        {
            DateChange = 1,
        }

        /// <summary>DB values as the callers name them; spellings of one name are aliases.</summary>
        public enum DB
        {
            Address = 1,
            Delete = 2,
            DistributionList = 3,
            Domain = 4,
            Insert = 0,
            Update = 1,
        }

        /// <summary>DB_IDOC values as the callers name them; spellings of one name are aliases.</summary>
        public enum DB_IDOC
        {
            GET_ACTIVE_USER_REV_BY_IDOC = 1,
            GET_LCS_CODE_FROM_ARCH_WHERE_DOC_LCS_CODE_IS_NULL = 2,
            GET_USER_REV_SERIES_INFORMATION = 3,
            UPDATE_LCS_CODE_FOR_ARCH = 4,
            UPDATE_LCS_CODE_FOR_IDOC_REV = 5,
        }

        /// <summary>DB_Lifecycle values as the callers name them; spellings of one name are aliases.</summary>
        public enum DB_Lifecycle
        {
            GET_CUR_NEXT_USR_REV_ARCH = 1,
            GET_LCS_DETAILS_BY_LCS_CODE = 2,
        }

        /// <summary>DB_Project values as the callers name them; spellings of one name are aliases.</summary>
        public enum DB_Project
        {
            GET_REV_SERIES_ID_PRJ_LCS = 30075,
        }

        /// <summary>DB_PWSP values as the callers name them; spellings of one name are aliases.</summary>
        public enum DB_PWSP
        {
            GETWKFLTEMPLIDBYSITEOPRID = 1,
        }

        /// <summary>DB_QMS values as the callers name them; spellings of one name are aliases.</summary>
        public enum DB_QMS
        {
            CHECK_DUPLICATE_USER_REV_IN_TRANS = 1,
            GET_ALLOW_DUPLICATE_USER_REV_SETTING = 2,
            GET_DOC_ID_FROM_TRANS = 3,
            GET_QUEUE_ID_FROM_TRANS = 4,
            GET_RELEASE_TRANS_HDR_BY_TRANS_ID = 5,
            GET_TRANS_DOC_USER_REV_INFO = 6,
            GET_TRANS_WF_RUNS_INFORMATION = 7,
            GET_TR_DTLS_FOR_RELEASE = 8,
            GET_TR_DTLS_FOR_RELEASE_LEGACY_P = 9,
            GET_TR_DTLS_FOR_RELEASE_P = 10,
            HAS_WF_ASSOCIATED_WITH_TRANS_FOR_UPDATE = 11,
            SET_HAS_TRANS_WF_RUN_STARTED_FLAG_TRANSMITTAL_MST = 12,
            UPDATE_RELEASE_ATTRIBUTE = 13,
            UPDATE_RELEASE_SYS_ATTRIBUTE = 14,
            UPDATE_TRANS_DTLS_FOR_IDOC = 15,
            UPDATE_TRANS_DTLS_OLD_REV_RELEASED = 16,
            UPDATE_TRANS_DTLS_RELEASED = 17,
            UPDATE_WF_LCS_PROC_STATE = 18,
        }

        /// <summary>DB_TABLE_NAMES values as the callers name them; spellings of one name are aliases.</summary>
        public enum DB_TABLE_NAMES
        {
            INPUT_MAIN = 1,
            INPUT_PROPERTIES = 2,
        }

        /// <summary>DB_WBS values as the callers name them; spellings of one name are aliases.</summary>
        public enum DB_WBS
        {
            GET_TASK_ID_FROM_DOC_ID = 1,
            GET_TASK_OBJECTS_BY_TASK_ID = 2,
            GET_WBS_TASK_DETAILS_BY_TASKID = 3,
        }

        /// <summary>DB_Workflow values as the callers name them; spellings of one name are aliases.</summary>
        public enum DB_Workflow
        {
            COUNT_MAIL_RECIPIENTS_OF_UPDATE_TRANS = 1,
            GET_TRANS_DETAILS_BY_STAGE_ID_FOR_TRANS = 2,
        }

        /// <summary>DB_WRSX values as the callers name them; spellings of one name are aliases.</summary>
        public enum DB_WRSX
        {
            CHECK_REQ_FOR_XCHNG = 1,
        }

        /// <summary>DBColumns values as the callers name them; spellings of one name are aliases.</summary>
        public enum DBColumns
        {
            ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY = 1,
            ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY = 2,
            CREATED_BY = 3,
            CREATED_ON = 4,
            GENO_KEY = 5,
            LOGIN_COUNT = 6,
            LOGIN_EXPIRY_TIME = 7,
            LOGIN_ID = 8,
            LOGIN_NAME = 9,
            NATIVE_SERVER_ID = 10,
            NEXT_GUEST_LOGIN_ID = 11,
            NEXT_GUEST_USER_ID = 12,
            NEXT_OTP_ID = 13,
            NEXT_TOKEN_ID = 14,
            NEXT_USER_LOG_ID = 15,
            OTP = 16,
            OTP_ID = 17,
            PASSWORD = 18,
            PROCESS_ID = 19,
        }

        /// <summary>DBManagerMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum DBManagerMessages
        {
            UNABLE_TO_EXECUTE_SQL = 1,
        }

        /// <summary>DBMessageCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum DBMessageCodes
        {
            INVALID_TABLE_COUNT = 1,
            NO_DATA_OBTAINED = 2,
        }

        /// <summary>DBMessages values as the callers name them; spellings of one name are aliases.</summary>
        public static class DBMessages
        {
            public const int COULD_NOT_GET_NEXT_COUNTER = 1;
            public const int COULD_NOT_GET_SERVER_ID = 2;
            public const int COULD_NOT_UPDATE_COUNTER = 3;
            public const int Exception = 4;
            public const int ParameterNull = 5;
            public const int TXN_ID_OUT_OF_RANGE = 6;
        }

        /// <summary>DBOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum DBOperation
        {
            Add = OperationType.Add,
            Delete = OperationType.Delete,
            Modify = OperationType.Edit,
        }

        /// <summary>DBOperationMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum DBOperationMode
        {
            UPDATE = 1,
        }

        /// <summary>DBRecord groups the enums below.</summary>
        public static class DBRecord
        {
            /// <summary>RecordOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum RecordOperations
            {
                SaveEdit = 1,
                SendToVendor = 2,
            }
        }

        /// <summary>DBRecordStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum DBRecordStatus
        {
            Active = 1,
            Draft = 2,
            Inactive = 3,
            Paused = 4,
        }

        /// <summary>DBTable values as the callers name them; spellings of one name are aliases.</summary>
        public static class DBTable
        {
            public const string DEFECT_CATEGORY_MASTER = "DEFECT_CATEGORY_MASTER";
            public const string DOC_INFO = "DOC_INFO";
            public const string GENEALOGY = "GENEALOGY";
            public const string NCR_CLOSURE_USERS = "NCR_CLOSURE_USERS";
            public const string NCR_HDR = "NCR_HDR";
            public const string NCR_RESOLVE_USERS = "NCR_RESOLVE_USERS";
            public const string ORDER_AREA = "ORDER_AREA";
            public const string ORDER_SETTINGS = "ORDER_SETTINGS";
            public const string ORIGIN = "ORIGIN";
            public const string SPECIALISATION_MASTER = "SPECIALISATION_MASTER";
            public const string USER_MSTR = "USER_MSTR";
            public const string WBS_DETAILS = "WBS_DETAILS";
        }

        /// <summary>DBTables values as the callers name them; spellings of one name are aliases.</summary>
        public enum DBTables
        {
            ORDER_MASTER = 1,
            ORDER_RESOURCES = 2,
            SYS_CONFIG = 3,
            SYS_COUNTERS = 4,
        }

        /// <summary>DebugLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum DebugLevel
        {
            Required = 1,
        }

        /// <summary>DecisionStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum DecisionStatus
        {
            DecisionHeld = (int)MinutesStatusUpdateHistory.Hold,
            DecisionPending = (int)MinuteStatus.APPROVED,
        }

        /// <summary>Default values as the callers name them; spellings of one name are aliases.</summary>
        public enum Default
        {
            Inactive = 1,
        }

        /// <summary>DefaultValues values as the callers name them; spellings of one name are aliases.</summary>
        public static class DefaultValues
        {
            public const int One = 1;
        }

        /// <summary>DEFECT_CATEGORY_MASTER_mapper values as the callers name them; spellings of one name are aliases.</summary>
        public enum DEFECT_CATEGORY_MASTER_mapper
        {
            DEFECT_CATEGORY_ID = 1,
            DEFECT_TYPE = 2,
        }

        /// <summary>Defect_Management values as the callers name them; spellings of one name are aliases.</summary>
        public enum Defect_Management
        {
            FETCH_SNAG_GROUP_CLOSURE_USERS = 1,
            FETCH_SNAG_GROUP_DETAILS = 2,
            FETCH_SNAG_GROUP_NOTIFICATION_USERS = 3,
            FETCH_SNAG_GROUP_RESOLVE_USERS = 4,
            LOGGING_REMOVE_SNAG_GROUP_CLOSURE_USERS = 5,
            LOGGING_REMOVE_SNAG_GROUP_DETAILS = 6,
            LOGGING_REMOVE_SNAG_GROUP_NOTIFICATION_USERS = 7,
            LOGGING_REMOVE_SNAG_GROUP_RESOLVE_USERS = 8,
        }

        /// <summary>DefectManagementMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum DefectManagementMessage
        {
            E002 = 1,
            E011 = 2,
            E014 = 3,
            E015 = 4,
            E021 = 5,
            E026 = 6,
            E027 = 7,
            E028 = 8,
            E035 = 9,
            E121 = 10,
            E123 = 11,
            E124 = 12,
            SYS001 = 13,
        }

        /// <summary>DefectManagementMsgKey values as the callers name them; spellings of one name are aliases.</summary>
        public enum DefectManagementMsgKey
        {
            CannotCreateDuplicateNCRError = 1,
            EmptyNCRList = 2,
            InvalidDefectCategoryError = 3,
            InvalidNCRApproverError = 4,
            InvalidNCRClosureUsersDuplicateError = 5,
            InvalidNCRComplianceDurationError = 6,
            InvalidNCRDocumentError = 7,
            InvalidNCRDocumentsDuplicateError = 8,
            InvalidNCRLinkedTaskError = 9,
            InvalidNCRNotifyUsersDuplicateError = 10,
            InvalidNCROriginError = 11,
            InvalidNCROwnerError = 12,
            InvalidNCRResolveUsersDuplicateError = 13,
            InvalidNCRTypeError = 14,
            InvalidNCRVendorError = 15,
            InvalidNCRWBSSubTasksError = 16,
            InvalidNCRWBSTaskError = 17,
            InvalidNCRWBSTasksDuplicateError = 18,
            InvalidNCRWBSTasksError = 19,
            InvalidNCRWorkareaError = 20,
            SingleResolveUserSupport = 21,
            UnExpectedErrorCreateValidationNCR = 22,
        }

        /// <summary>DefectMgmt groups the enums below.</summary>
        public static class DefectMgmt
        {
            /// <summary>DBOperationMessages values as the callers name them; spellings of one name are aliases.</summary>
            public enum DBOperationMessages
            {
                DEFECT_ERROR = 1,
                GIVEN_NCR_NOTIFICATION_COMPLETED = 2,
                NO_NCR_ID_FOR_NOTIFY = 3,
                NOTIFICATION_CANT_BE_SENT_IN_CURRENT_DV_CONDITION = 4,
                SETUP_DATA_EMPTY = 5,
            }
            /// <summary>NCROperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum NCROperation
            {
                SendApproverMail = 1,
                SendQCMail = 2,
            }
            /// <summary>NCRStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum NCRStatus
            {
                JustificationGiven = 1,
                Raised = 2,
            }
            /// <summary>SelectDefectMapANRUser values as the callers name them; spellings of one name are aliases.</summary>
            public enum SelectDefectMapANRUser
            {
                USER_ID = 1,
            }
            /// <summary>SelectNCRNotifyInfo values as the callers name them; spellings of one name are aliases.</summary>
            public enum SelectNCRNotifyInfo
            {
                APPROVER = 1,
                NCR_ID = 2,
                NCR_STATUS = 3,
                NOTIFICATION_SENT_ON = 4,
                NOTIFICATION_STATUS = 5,
            }
            /// <summary>SelectSQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SelectSQLs
            {
                SelectDefectMapANRUser = 1,
                SelectNCRNotifyInfo = 2,
            }
            /// <summary>UpdateSQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum UpdateSQLs
            {
                UpdateNCRNotificationStatus = 1,
            }
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>Delegation groups the enums below.</summary>
        public static class Delegation
        {
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases. CDelegation writes them as
            /// literals: 1 the delegate's mail, 2 the delegating user's when ADMIN made it, 3 a change, 4/6 a cancel and 5/7 an end with and
            /// without the status sheet it attaches; CMail.NotifyDelegateRequest frames attachments for the WITHATTACH names.</summary>
            public enum MailSubOperations
            {
                DELEGATE_BASICMODE = 1,
                DELEGATE_ASSIGNEDMODE = 2,
                DELEGATE_ASSIGNEDMODEWITHRESPONSE = 3,
                DELEGATE_REJECTION_WITHATTACH = 4,
                DELEGATE_APPROVAL_WITHATTACH = 5,
                DELEGATE_REJECTION = 6,
                DELEGATE_APPROVAL = 7,
            }
            /// <summary>Items a user may delegate (DELEGATION_ITEMS); 1 is every item.</summary>
            public enum DelegationItems
            {
                ALL_ITEMS = 1,
                WORKFLOW = 2,
                TIMESHEET_APPROVAL = 3,
            }
            /// <summary>Operations a delegation request carries (OPERATION_ID of the delegation and of its resources).</summary>
            public enum DelegationOperationIds
            {
                Save = 1,
                Update = 2,
                Cancel = 3,
            }
            /// <summary>SQL numbers of the delegation pieces (banks keyed by the module the caller names).</summary>
            public enum Procedures
            {
                GET_DELEGATION_HISTORY = 20135,
                RESERVEIDENTIFIER = 20136,
                DELETE_DELEGATION_DTL = 20137,
                DELETE_DELEGATION_FILTER_OBJECTS = 20138,
                DELETE_DELEGATION = 20139,
                GET_DELEGATION_DETAILS = 20140,
                GET_DELEGATION_RESOURCE_DTL = 20141,
                UPDATE_DELEGATION_REQUEST = 20142,
                DELETE_DELEGATION_RESOURCE_DTL = 20143,
                DELETE_DELEGATION_FILTER_OBJECT = 20144,
                GET_DELEGATION_FILTER_OBJECTS = 20145,
                CHECK_RESOURCE_DELEGATION = 20146,
                CHECK_PROJECT_DELEGATION = 20147,
                CHECK_USER_DELEGATION = 20148,
                CHECK_ITEM_DELEGATION = 20149,
                GET_DELEGATION_STATUS = 20150,
                GET_DELEGATION_ITEM_LIST = 20151,
                GET_DELEGATION_LIST = 20152,
                GET_DELEGATION_DTL = 20153,
                GET_DELEGATION_LIST_BY_DATE = 20154,
                COMPLETE_DELEGATION_REQUEST = 20155,
            }
        }
    }

    public partial class CEnumerator
    {

        /// <summary>Departments values as the callers name them; spellings of one name are aliases.</summary>
        public enum Departments
        {
            TRANS_INDEPENDENT = 1,
        }

        /// <summary>DescriptionType values as the callers name them; spellings of one name are aliases.</summary>
        public enum DescriptionType
        {
            Actual = 1,
        }

        /// <summary>Design values as the callers name them; spellings of one name are aliases.</summary>
        public enum Design
        {
        }

        /// <summary>Desktop values as the callers name them; spellings of one name are aliases.</summary>
        public enum Desktop
        {
            TRANSMITTALS = 1,
        }

        /// <summary>Deviation groups the enums below.</summary>
        public static class Deviation
        {
            /// <summary>SQLQueryIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLQueryIndex
            {
                GET_VERSION_FOR_DEV_OBSO = 1,
            }
        }

        /// <summary>Diagnosis values as the callers name them; spellings of one name are aliases.</summary>
        public enum Diagnosis
        {
            PROCESS_DETAILS = 1,
        }

        /// <summary>DiagnosisTraceAttributes values as the callers name them; spellings of one name are aliases.</summary>
        public enum DiagnosisTraceAttributes
        {
        }

        /// <summary>Directory values as the callers name them; spellings of one name are aliases.</summary>
        public enum Directory
        {
        }

        /// <summary>DisplayChannel values as the callers name them; spellings of one name are aliases.</summary>
        public enum DisplayChannel
        {
            CONSOLE_LOG = 1,
        }

        /// <summary>DisplayStyle values as the callers name them; spellings of one name are aliases.</summary>
        public enum DisplayStyle
        {
            Lot = 1,
            Wo = 2,
        }

        /// <summary>DistinctFields values as the callers name them; spellings of one name are aliases.</summary>
        public enum DistinctFields
        {
            DistinctAllFields = 1,
        }

        /// <summary>DistributionListType values as the callers name them; spellings of one name are aliases.</summary>
        public enum DistributionListType
        {
            Default = 1,
            // DL_TYPE 0: CreateDistributionList writes it for a list given no type, and UpdateDistributionList (CMaster.ValidateUpdateDistributionList) checks a list of type 0 or none for a taken name, as ValidateCreate does for Manual or none.
            Manual = 0,
        }

        /// <summary>DLSystem values as the callers name them; spellings of one name are aliases.</summary>
        public enum DLSystem
        {
            GetNextId = 1,
        }

        /// <summary>DM_DB_FILE_COLUMNS values as the callers name them; spellings of one name are aliases.</summary>
        public enum DM_DB_FILE_COLUMNS
        {
            CHAR_NAME = 1,
            IS_MANDATORY = 2,
            IS_OBSOLETE = 3,
        }

        /// <summary>DM_DB_OBJECT_NAMES values as the callers name them; spellings of one name are aliases.</summary>
        public enum DM_DB_OBJECT_NAMES
        {
            BOQ_ITEM_DTL = 1,
            DEFECT_CATEGORY_MASTER = 2,
            DOC_INFO = 3,
            GENEALOGY = 4,
            ISSUE_HDR = 5,
            ORDER_AREA = 6,
            ORDER_MASTER = 7,
            ORIGIN = 8,
            SPECIALISATION_MASTER = 9,
            WBS_DETAILS = 10,
        }

        /// <summary>DMS_CL_TRANSACTION_OPERATION values as the callers name them; spellings of one name are aliases.</summary>
        public enum DMS_CL_TRANSACTION_OPERATION
        {
            ChecklistTriggerAttachment = 1,
            Global = 2,
        }

        /// <summary>DMS_DMSSERVICE values as the callers name them; spellings of one name are aliases.</summary>
        public enum DMS_DMSSERVICE
        {
            GET_GROUPED_DEFECTS = 1,
        }

        /// <summary>DMS_UPLOAD_STATUS values as the callers name them; spellings of one name are aliases.</summary>
        public enum DMS_UPLOAD_STATUS
        {
            Completed = Document.UploadStatus.Complete,
        }

        /// <summary>DMSMain groups the enums below.</summary>
        public static class DMSMain
        {
            /// <summary>DMSMainSQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum DMSMainSQLs
            {
                DMS_MAIN_FIND_SUB_TASK = 1,
            }
        }

        /// <summary>DMSMessageList values as the callers name them; spellings of one name are aliases.</summary>
        public enum DMSMessageList
        {
            ACCESS_NOTFOUND = 1,
        }

        /// <summary>Doc groups the enums below and the numbers callers read from it directly.</summary>
        public static class Doc
        {
            public const int DEL_DOCREV_ALREADY = 1;
            public const int DOC_TASK_LINK_REV = 2;
            public const int GET_DOC_INFO_DETAILS = 3;
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
            }
        }

        /// <summary>DOC_DISCIPLINE values as the callers name them; spellings of one name are aliases.</summary>
        public enum DOC_DISCIPLINE
        {
            ACCEN = 1,
            AGGRE = 2,
            CIVIL = 3,
            COMMN = 4,
            DLVRY = 5,
            ELECT = 6,
            ENVRN = 7,
            HALSF = 8,
            INDHI = 9,
            INFOR = 10,
            INSTR = 11,
            LOGIS = 12,
            MECH = 13,
            PIPES = 14,
            PROCS = 15,
            PROJ = 16,
            SPECL = 17,
            STRUC = 18,
        }

        /// <summary>DOC_INFO_mapper values as the callers name them; spellings of one name are aliases.</summary>
        public enum DOC_INFO_mapper
        {
            IDOC_ID = 1,
        }

        /// <summary>DocCheckpointAssignment groups the enums below.</summary>
        public static class DocCheckpointAssignment
        {
            /// <summary>ValidateRevise values as the callers name them; spellings of one name are aliases.</summary>
            /// <remarks>CChecklist.ValidateManageManualCheckpointAssignment validates by these the OPERATION_ID that CChecklist.ManageManualCheckpointAssignment runs as a ClientState: a void is a
            /// DELETE (1), a rewritten description NEW (2), a manual check point added to the assignment NEW_ADD_TO_ALL (3).</remarks>
            public enum ValidateRevise
            {
                Void = 1,
                SubCheckpoint = 2,
                ManualCheckpoint = 3,
            }
        }

        /// <summary>DocClassification values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocClassification
        {
            OBJECT_ID = 1,
            OBJECT_TYPE = 2,
        }

        /// <summary>DocFolderRecentDocs values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocFolderRecentDocs
        {
            CHECKED_IN = 1,
            CHECKED_OUT = 2,
            FAVORITE = 3,
            RECYCLED = 4,
            RECYCLED_FOLDERS = 5,
            RENCENT = 6,
        }

        /// <summary>DocInfo values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocInfo
        {
            IDOC_ID = 1,
            ORDER_ID = 2,
        }

        /// <summary>DocMan groups the enums below.</summary>
        public static class DocMan
        {
            /// <summary>SqlQueries values as the callers name them; spellings of one name are aliases.</summary>
            public enum SqlQueries
            {
                GetDLPatterns = 1,
            }
        }

        /// <summary>DocMgmt_DI_Fields values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocMgmt_DI_Fields
        {
            INT_REV_NO = 1,
        }

        /// <summary>DocMgmt_DI_Objects values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocMgmt_DI_Objects
        {
            DOC_INFO = 1,
        }

        /// <summary>DocMsgId values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocMsgId
        {
            CannotEditExDocAccess = 1,
        }

        /// <summary>DocProfile values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocProfile
        {
            GetIDOCDetailsByID = 1,
        }

        /// <summary>DocPropertyTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocPropertyTypes
        {
            LIFE_CYCLE_STATUS = 1,
            ORDER = 2,
        }

        /// <summary>DocSQLIds values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocSQLIds
        {
            GET_DOC_FROM_PER_CRITERIA_WITHOUT_LEVEL = 1,
        }

        /// <summary>DocStatus values as the callers name them; spellings of one name are aliases. Obsolete is the status Obsolete writes (CDocument.Obsolete: 4).</summary>
        public enum DocStatus
        {
            Obsolete = 4,
            Released = 2,
        }

        /// <summary>DocType values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocType
        {
            ACADCOMPONENTDRAWING = 1,
            ACADDIAGRAM = 2,
            ACADEXTERNALREF = 3,
            ACADINDEXDRAWING = 4,
            ACADMODELBUILDER = 5,
            ACADPART = 6,
            ACADSYMBOLSFILE = 7,
            ACADXREF = 8,
            ATTACHMENTS = 9,
            AUTO_CAD = 10,
            CAD = 11,
            CRAFT_DOCUMENT_PACKAGE = 12,
            DXF = 13,
            IDIAGRAMFILEONLY = 14,
            IGES = 15,
            LIVE_EDIT = 16,
            MPP = 17,
            MS_PROJECT_SCHEDULE = 18,
            NCSHTMLREPORT = 19,
            NOTDEFINED = 20,
            OFFICE_DOC = 21,
            OFFICE_PPT = 22,
            OFFICE_RTF = 23,
            OFFICE_XL = 24,
            OFFICE_XML_ATTACHMENTS = 25,
            OFFICE_XML_DOC = 26,
            OFFICE_XML_PPT = 27,
            OFFICE_XML_XL = 28,
            OFFICE_XML_XL_MACRO = 29,
            PDS = 30,
            PDS_MODEL_FILE = 31,
            PHOTOSHOP = 32,
            STDROUTEMAP = 33,
            // A submittal's own file: the DOC_TYPE AttachSubmittalFiles writes for it (37), which the register and update checks read.
            SUBMITTAL_FILE = 37,
            TEMPLATE = 35,
            UNKNOWN = 36,
            VISIO = 34,
            WrenchArchivedDocument = 38,
        }

        /// <summary>DocTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocTypes
        {
            File = 1,
            Logos = 2,
        }

        /// <summary>Document_Status values as the callers name them; spellings of one name are aliases.</summary>
        public enum Document_Status
        {
            AVAILABLE_FOR_REVIEW = 1,
            WORK_IN_PROGRESS = 2,
        }

        /// <summary>DocumentConstants values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentConstants
        {
            CaptionChar = 1,
            PandIDiagram = 2,
            SSMaster = 3,
        }

        /// <summary>DocumentCorrSource values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentCorrSource
        {
            Incoming = 1,
        }

        /// <summary>DocumentIndex values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentIndex
        {
            QUERY_GET_DOCS_LIST = 1,
            QUERY_GET_TRANSMITTAL_DOC_CONFIG = 2,
        }

        /// <summary>DocumentMessages groups the enums below.</summary>
        public static class DocumentMessages
        {
            /// <summary>ENGLISH values as the callers name them; spellings of one name are aliases.</summary>
            public enum ENGLISH
            {
                DOCUMENT_DATA_REQ_CANNOT_BE_NULL = 1,
                DOCUMENT_GEN_EX_MESSAGE = 2,
            }
        }

        /// <summary>DocumentObject values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentObject
        {
            DOCUMENT = 1,
            GLOBAL_SERIES = 2,
        }

        /// <summary>DocumentObjectType values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentObjectType
        {
            Attachments = 1,
            /// <summary>A document attached to a commitment invoice: CreateCommitmentInvoice pins it to the document's revision as object type 0
            /// (its literal), the type ValidateCreateCommitmentInvoice checks as InvoiceDocument.</summary>
            InvoiceDocument = (int)Objects.DOCUMENT,
        }

        /// <summary>DocumentOrigin values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentOrigin
        {
            kClient = 1,
            kInput = 2,
            KOwner = 3,
            kVendor = 4,
        }

        /// <summary>DocumentProcessIDs values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentProcessIDs
        {
            eECA = 1,
        }

        /// <summary>DocumentQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentQueries
        {
            intRevOldQuery = 1,
            intRevQuery = 2,
            updateIsReleasedQuery = 3,
        }

        /// <summary>Documents values as the callers name them; spellings of one name are aliases.</summary>
        public enum Documents
        {
            BlockReplication = 1,
            CommitmentInvoice = 2,
            DocAlreadyVaulted = 3,
            DocDeleted = 4,
            DocNotUploaded = 5,
            DocumentExists = 6,
            DocumentInfo = 7,
            DocumentOrder = 8,
            DocumentPath = 9,
            /// <summary>A document attached to an invoice, pinned to its revision (CreateCommitmentInvoice's literal 0, checked as Cost.Object.Document).</summary>
            DocumentRegister = (int)DocumentObjectType.InvoiceDocument,
            DocumentServerData = 11,
            GetParentDeatails = 12,
            IDOC_NO = 13,
            ManualReplicationBlocked = 14,
            ReplicaUpdate = 15,
            ServerInactive = 16,
            ServerKey = 17,
            ServerUnavailable = 18,
            ValidParam = 19,
        }

        /// <summary>DocumentSearch values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentSearch
        {
            GetPhysicalFileDetails = 1,
        }

        /// <summary>DocumentSharing values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentSharing
        {
            Default = 1,
            Public = 2,
        }

        /// <summary>DocumentSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentSQLs
        {
            S_DOC_INFO_BY_DOC_ID = 1,
            S_DOC_REV_NO_INDEX = 2,
            S_DOC_REV_NO_USER_BY_INDEX = 3,
            S_DOC_USER_REV_NO_INDEX = 4,
            S_REV_SERIES_FROM_GENO_BY_LCS = 5,
        }

        /// <summary>DocumentStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentStatus
        {
            eAmendedDraft = 3,
            eAmendedRetracted = 4,
            eAmendedTransmitted = 5,
            eClosed = 6,
            eFinalised = 7,
            eRetracted = 8,
            eTransmitted = 9,
            eUpdateInProgress = 10,
            IsCheckedOut = 11,
            Released = 12,
        }

        /// <summary>DocumentTask values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentTask
        {
            PhysicalFileTask = 1,
        }

        /// <summary>Documenttype values as the callers name them; spellings of one name are aliases.</summary>
        public enum Documenttype
        {
            MIG_PRINCIPLE_LAYOUT_DRAWING = 1,
            PRODUCTIONDRAWING = 2,
            SCHEMATIC_DRAWING = 3,
        }

        /// <summary>DocumentType values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentType
        {
            AttachedPlans = 1,
            Catalogs = 3,
            EmailLogo = 5,
            EmailWithAttachment = 6,
            External = 19,
            ISSUANCE_FILE = 32,
            /// <summary>A file attached to a joint measurement sheet: ManageJMS stores it (an upload, or the stored file it names) where
            /// ValidateManageJMS checks it as the object type FILES (a stored FILE_INDEX id, or a new file's name and path).</summary>
            JMSAttachment = Objects.FILES,
            JointMeasurementSheet = 34,
            Other = 38,
            Picture = 39,
            Presentation = 40,
            PriceList = 41,
            SalesBrochure = 48,
            SellingSheet = 50,
            XCHANGE_FILE = 53,
        }

        /// <summary>DocumentViewStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentViewStatus
        {
            DOCS_BY_WORKSPACE = 1,
            DOCS_LATEST = 2,
            TODAYS_DOCUMENTS = 3,
            TODAYS_DOCUMENTS_BY_WORKSPACE = 4,
        }

        /// <summary>DOM groups the enums below.</summary>
        public static class DOM
        {
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                GET_DOCDTL = 1,
            }
        }

        /// <summary>Dossier groups the enums below.</summary>
        public static class Dossier
        {
            /// <summary>Submission groups the enums below.</summary>
            public static class Submission
            {
                /// <summary>EventType values as the callers name them; spellings of one name are aliases.</summary>
                public enum EventType
                {
                    EVENT_TYPE_PLANNED = 1,
                }
            }
        }

        /// <summary>Download values as the callers name them; spellings of one name are aliases.</summary>
        public enum Download
        {
            None = 0,
        }

        /// <summary>DPLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum DPLevel
        {
            Doc = 1,
            Document = 2,
        }

        /// <summary>Drawing values as the callers name them; spellings of one name are aliases.</summary>
        public enum Drawing
        {
            DrawingFile = 1,
            MarkupFile = 2,
            NativeFile = 3,
        }

        /// <summary>Drawing_Action values as the callers name them; spellings of one name are aliases.</summary>
        public enum Drawing_Action
        {
            Add = 1,
            Remove = 2,
        }

        /// <summary>DSD values as the callers name them; spellings of one name are aliases.</summary>
        public enum DSD
        {
            DSDListingAccessedByMe = 1,
            DSDListingForANDDocs = 2,
            DSDListingForCompany = 3,
            DSDListingForFolder = 4,
            DSDListingForFSDDocs = 5,
            DSDListingForJobs = 6,
            DSDListingForLinkedObjects = 7,
            DSDListingForLinkedObjectsByUser = 8,
            DSDListingForMyQuickArchivedDocs = 9,
            DSDListingForMyQuickArchivedDocs1 = 10,
            DSDListingForMyQuickArchivedDocs2 = 11,
            DSDListingForNews = 12,
            DSDListingForOrder = 13,
            DSDListingForPesronalFolder = 14,
            DSDListingForSharedObjects = 15,
            DSDListingForUserObjects = 16,
            DSDRestrictCondition = 17,
            DSDRestrictCowpanyCondition = 18,
            PERSONAL_FOLDER_CHECKPOINT_ENABLED_CONDITION = 19,
        }

        /// <summary>DTScheduleMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum DTScheduleMessage
        {
            InputParameterCountMismatch = 1,
        }

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int DuplicateRow = 2;

        /// <summary>DWF_ReturnCode values as the callers name them; spellings of one name are aliases.</summary>
        public enum DWF_ReturnCode
        {
            WF_CreateWFTeam_Link_SQL = 1,
            WF_CreateWFTeamMst_SQL1 = 2,
            WF_CreateWFTeamMst_SQL202 = 3,
            WF_CreateWFTeam_Task_SQL = 4,
        }
    }
}
