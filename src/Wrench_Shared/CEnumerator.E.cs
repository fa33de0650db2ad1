using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>eAPIProcessStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum eAPIProcessStatus
        {
            FAILED = (int)ReturnCode.Failure,
            SUCCESS = (int)ReturnCode.Success,
        }

        /// <summary>ECR groups the enums below.</summary>
        public static class ECR
        {
            /// <summary>CRStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum CRStatus
            {
                Draft = CEnumerator.ChangeProposal.CRStatus.NEW,
                IN_BACKLOG = 2,
            }
        }

        /// <summary>EditOperationType values as the callers name them; spellings of one name are aliases.</summary>
        public static class EditOperationType
        {
            public const int ADD = 1;
            public const int ConversionFactorDelete = (int)PartOrderOperationType.Delete; // UpdatePart (CPart.UpdatePart) gates the part orders DeletePartOrders (CPart.AddPartUOMConvFactor) takes by PartOrderOperationType.Delete with it
            public const int ConversionFactorInsert = 20; // UpdatePart (CPart.UpdatePart) gates the part orders AddPartOrders (CPart.ValidateAddPartSourceVendorDetails) takes by the first-commit literal 20 with it
            public const int DELETE = 3;
            public const int DocDelete = 11; // UpdatePart (CPart.UpdatePart) gates the documents DetachDocument (CPart.AttachDocument) takes by the first-commit literal 11 with it
            public const int DocInsert = 10; // and those AttachDocument (CPart.AttachDocument) takes by 10
            public const int PartUOMConversionDelete = 7;
            public const int PartUOMConversionInsert = 8;
            public const int RelatedItemDelete = 13; // and the related items DetachRelatedItem (CPart.ValidateAttachRelatedItem) takes by 13
            public const int RelatedItemInsert = 12; // and those AttachRelatedItem (CPart.ValidateAttachRelatedItem) takes by 12
            public const int VendorDetailDelete = 15; // and the vendors DeletePartSourceVendor (CPart.ValidateAddPartSourceVendorDetails) takes by 15
            public const int VendorDetailInsert = 14; // and those AddPartSourceVendor (CPart.ValidateAddPartSourceVendorDetails) takes by 14
        }

        /// <summary>EMail values as the callers name them; spellings of one name are aliases.</summary>
        public enum EMail
        {
        }

        /// <summary>Email groups the enums below.</summary>
        public static class Email
        {
            /// <summary>EmailSystemFlag values as the callers name them; spellings of one name are aliases.</summary>
            public enum EmailSystemFlag
            {
            }
        }

        /// <summary>EmailContentType values as the callers name them; spellings of one name are aliases.</summary>
        public enum EmailContentType
        {
            Html = 1,
        }

        /// <summary>EmailProcess values as the callers name them; spellings of one name are aliases.</summary>
        public enum EmailProcess
        {
            GET_MAIL_ADDRESS = 1,
        }

        /// <summary>EMailService values as the callers name them; spellings of one name are aliases.</summary>
        public enum EMailService
        {
        }

        /// <summary>eMessageState values as the callers name them; spellings of one name are aliases.</summary>
        public enum eMessageState
        {
            NOTDISPLAYED = 1,
        }

        /// <summary>Employee groups the enums below.</summary>
        public static class Employee
        {
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                SELECT_MAIL_SERVER_SETTINGS = 1,
            }
        }

        /// <summary>eMsgCode values as the callers name them; spellings of one name are aliases.</summary>
        public enum eMsgCode
        {
            BL_UNHANDLED_EXCEPTION = 1,
            VN_ARGUMENTNULL = 2,
            VN_INDEX_NAME_EXISTS = 3,
            VN_INDEX_PREQUALIFICATION_TEMPLATE = 4,
            VN_TEMPLATE_INFO_DOES_NOT_EXISTS = 5,
            VN_UNHANDLED_EXCEPTION = 6,
        }

        /// <summary>Enable values as the callers name them; spellings of one name are aliases.</summary>
        public enum Enable
        {
            Yes = 1,
            Yes_Outside_Region = 2,
        }

        /// <summary>Engineering_RevisionStreamList_SQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum Engineering_RevisionStreamList_SQL
        {
            sValidateDestinationLinkTypes = 1,
        }

        /// <summary>Entities values as the callers name them; spellings of one name are aliases.</summary>
        public enum Entities
        {
            USER = 1,
        }

        /// <summary>EntityLifecycle values as the callers name them; spellings of one name are aliases.</summary>
        public enum EntityLifecycle
        {
            CREATED = 1,
            DELETED = 2,
        }

        /// <summary>EntityOTP values as the callers name them; spellings of one name are aliases.</summary>
        public enum EntityOTP
        {
            VENDOR_REG_VERIFICATION = 1,
        }

        /// <summary>EntityType values as the callers name them; spellings of one name are aliases.</summary>
        public enum EntityType
        {
            EMailGroup = 1,
        }

        /// <summary>EntryManagerMsgCd values as the callers name them; spellings of one name are aliases.</summary>
        public enum EntryManagerMsgCd
        {
            ENTRYMGR_ERR_EXEC_SQL = 1,
            ENTRYMGR_ERR_INVALID_DATA_REQUEST = 2,
        }

        /// <summary>EntryManagerSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum EntryManagerSQL
        {
            ENTRYMGR_GET_COP_LIST = 1,
        }

        /// <summary>EnumerationValue groups the enums below.</summary>
        public static class EnumerationValue
        {
            /// <summary>ProgressRecordsSQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProgressRecordsSQLs
            {
                UPDATE_WBS = 1,
            }
            /// <summary>ProjectSQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProjectSQLs
            {
                GET_ORDER_MASTER = 1,
                UPDATE_ORDER_MASTER = 2,
                UPDATE_BLOCK_REPLICATION_WBS = 3,
                UPDATE_ALTERNATE_DRIVE_CONFIG_WBS = 4,
                ADD_USER_ROLE = 5,
                UPDATE_ORDER_SETTINGS = 6,
                GET_ROOT_WBS = 20201,
            }
            /// <summary>ProjectMessageID values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProjectMessageID
            {
                INVALID_PROJECT = 1,
                PROJECT_INFO_NOT_UPDATED = 2,
            }
            /// <summary>ProjectInputTables values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProjectInputTables
            {
                ADD_ORDER_RESOURCES = 1,
                UPDATE_ORDER_RESOURCES = 2,
                REMOVE_ORDER_RESOURCES = 3,
                ADD_ORDER_RESOURCES_EXTERNAL = 4,
                UPDATE_ORDER_RESOURCES_EXTERNAL = 5,
                REMOVE_ORDER_RESOURCES_EXTERNAL = 6,
                ADD_USER_ROLE = 7,
                UPDATE_USER_ROLE = 8,
                REMOVE_USER_ROLE = 9,
                ADD_USER_DISCIPLINE = 10,
                REMOVE_USER_DISCIPLINE = 11,
                ADD_TIMESHEET_USERS = 12,
                REMOVE_TIMESHEET_USERS = 13,
                ADD_TIMESHEET_ACTIVITY = 14,
                REMOVE_TIMESHEET_ACTIVITY = 15,
                ADD_REPLICATION_SERVER = 16,
                REMOVE_REPLICATION_SERVER = 17,
                ADD_SYSTEM = 18,
                UPDATE_SYSTEM = 19,
                REMOVE_SYSTEM = 20,
                ADD_SYSTEM_RESOURCES = 21,
                REMOVE_SYSTEM_RESOURCES = 22,
                ADD_SYSTEM_VENDORS = 23,
                REMOVE_SYSTEM_VENDORS = 24,
                ADD_TRANS_TYPE = 25,
                UPDATE_TRANS_TYPE = 26,
                REMOVE_TRANS_TYPE = 27,
                ADD_APP_STATUS_CODE = 28,
                UPDATE_APP_STATUS_CODE = 29,
                REMOVE_APP_STATUS_CODE = 30,
                ADD_INT_STATUS_CODE = 31,
                UPDATE_INT_STATUS_CODE = 32,
                REMOVE_INT_STATUS_CODE = 33,
                ADD_MOM_BOARD = 34,
                UPDATE_MOM_BOARD = 35,
                REMOVE_MOM_BOARD = 36,
                ADD_ORDER_TYPE = 37,
                UPDATE_ORDER_TYPE = 38,
                REMOVE_ORDER_TYPE = 39,
                ADD_ORDER_REF = 40,
                REMOVE_ORDER_REF = 41,
                ADD_AREA = 42,
                UPDATE_AREA = 43,
                REMOVE_AREA = 44,
                ADD_AREA_RESOURCES = 45,
                REMOVE_AREA_RESOURCES = 46,
                ADD_LCS = 47,
                UPDATE_LCS = 48,
                REMOVE_LCS = 49,
                ADD_DOC_TEMPLATES = 50,
                REMOVE_DOC_TEMPLATES = 51,
                ADD_MEETING_TEMPLATES = 52,
                REMOVE_MEETING_TEMPLATES = 53,
                ADD_LINE_ITEMS = 54,
                UPDATE_LINE_ITEMS = 55,
                REMOVE_LINE_ITEMS = 56,
                LINK_LINE_ITEMS_DOCS = 57,
                DETACH_LINE_ITEMS_DOCS = 58,
                ACCEPT_LINE_ITEMS = 59,
                REGRET_LINE_ITEMS = 60,
                OPEN_LINE_ITEMS = 61,
                ADD_RULE = 62,
                ADD_RULE_DTL = 63,
                UPDATE_RULE = 64,
                UPDATE_RULE_DTL = 65,
                REMOVE_RULE = 66,
                ADD_RULE_SET = 67,
                UPDATE_RULE_SET = 68,
                REMOVE_RULE_SET = 69,
                ATTACH_DOCUMENT = 70,
                ATTACH_CORRESPONDENCE = 71,
                UPDATE_CORRESPONDENCE = 72,
                DETACH_CORRESPONDENCE = 73,
                ADD_ORDER_VIEW_RESOURCES = 74,
                REMOVE_ORDER_VIEW_RESOURCES = 75,
                ADD_FILE_OPTIONS = 76,
                ADD_FILE_OPTIONS_DTL = 77,
                UPDATE_FILE_OPTIONS = 78,
                UPDATE_FILE_OPTIONS_DTL = 79,
                REMOVE_FILE_OPTIONS = 80,
                REMOVE_FILE_OPTIONS_DTL = 81,
                INPUT_ADD_LCS_DIST_OPTION_USERS = 82,
                INPUT_ADD_LCS_DIST_OPTION_GROUP = 83,
                INPUT_REMOVE_LCS_DIST_OPTION_USERS = 84,
                INPUT_REMOVE_LCS_DIST_OPTION_GROUP = 85,
                INPUT_ADD_LCS_DIST_OPTION_USERS_EXTERNAL = 86,
                INPUT_REMOVE_LCS_DIST_OPTION_USERS_EXTERNAL = 87,
                ADD_APR_REQ_CODES = 88,
                REMOVE_APR_REQ_CODES = 89,
                ADD_TENDER_INT_DIST_LIST = 90,
                REMOVE_TENDER_INT_DIST_LIST = 91,
                ADD_DOC_NUM_TEMPLATE = 92,
                REMOVE_DOC_NUM_TEMPLATE = 93,
                INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION = 94,
                INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP = 95,
                INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION = 96,
                INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_GROUP = 97,
                INPUT_ADD_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL = 98,
                INPUT_REMOVE_ORDER_TRANS_TYPE_DISTRIBUTION_EXTERNAL = 99,
                ADD_TRANS_TYPE_LCS = 100,
                REMOVE_TRANS_TYPE_LCS = 101,
                ADD_GENO_AGEING_DAYS = 102,
                UPDATE_GENO_AGEING_DAYS = 103,
                REMOVE_GENO_AGEING_DAYS = 104,
                ADD_GENEALOGY = 105,
                UPDATE_GENEALOGY = 106,
                REMOVE_GENEALOGY = 107,
                UPDATE_ORDER_DOC_LINK_TYPES = 108,
                ADD_IP_ADDRESS = 109,
                UPDATE_IP_ADDRESS = 110,
                REMOVE_IP_ADDRESS = 111,
                INPUT_ADD_ROLE_COST = 112,
                INPUT_UPDATE_ROLE_COST = 113,
                INPUT_REMOVE_ROLE_COST = 114,
                ADD_TIMELOG_LOCK_EXCEPTIONS = 115,
                UPDATE_TIMELOG_LOCK_EXCEPTIONS = 116,
                REMOVE_TIMELOG_LOCK_EXCEPTIONS = 117,
                ADD_RULE_ACCESS = 118,
                REMOVE_RULE_ACCESS = 119,
            }
            /// <summary>ResourceGroupField values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResourceGroupField
            {
                LOGIN_NAME = 1,
                EDIT_WBS = 2,
                EDIT_PROJECT = 3,
            }
            /// <summary>WorkBreakdownStructurePermission values as the callers name them; spellings of one name are aliases.</summary>
            public enum WorkBreakdownStructurePermission
            {
                COMPLETE_PERMISSION = 1,
            }
            /// <summary>ProjectPermission values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProjectPermission
            {
                COMPLETE_PERMISSION = 1,
            }
            /// <summary>ManagePropertyValueChangeSQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum ManagePropertyValueChangeSQLs
            {
                GET_PROPERTY_REF_INFO = 1,
            }
            /// <summary>PropertyReferenceInfoFields values as the callers name them; spellings of one name are aliases.</summary>
            public enum PropertyReferenceInfoFields
            {
                PROPERTY_ID = 1,
                PROPERTY_VALUE = 2,
            }
        }

        /// <summary>enumIssueStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum enumIssueStatus
        {
            APPROVED = 1,
            CLOSED = 2,
            IN_PROGRESS = 3,
            OPEN = 4,
            PENDING_FOR_APPROVAL = 5,
            REJECTED = 6,
            REOPENED = 7,
        }

        /// <summary>EnumMsg groups the enums below.</summary>
        public static class EnumMsg
        {
            /// <summary>Submittal values as the callers name them; spellings of one name are aliases.</summary>
            public enum Submittal
            {
                FailedWhileExecutingSQL = 1,
                InvalidRecordId = 2,
                ServerIdNotSet = 3,
                UnableToObtainCounterNumber = 4,
            }
            /// <summary>SubmittalOperationLog values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubmittalOperationLog
            {
                InvalidParameters = 1,
                UnableToConcludeOperation = 2,
            }
            /// <summary>Common values as the callers name them; spellings of one name are aliases.</summary>
            public enum Common
            {
                InvalidInputSchema = 1,
                UnableToObtainSchema = 9,
            }
            /// <summary>DataValidation values as the callers name them; spellings of one name are aliases.</summary>
            public enum DataValidation
            {
                NullDatasetReference = 1,
            }
        }

        /// <summary>Enums groups the enums below.</summary>
        public static class Enums
        {
            /// <summary>LogOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum LogOperation
            {
                RECOMMEND = 1,
            }
        }

        /// <summary>eOperationID values as the callers name them; spellings of one name are aliases.</summary>
        public enum eOperationID
        {
            INSERT = 1,
            UPDATE = 2,
        }

        /// <summary>ERROR_CODES values as the callers name them; spellings of one name are aliases.</summary>
        public enum ERROR_CODES
        {
            DataRequestObjectNullError = 1,
            DataSetNullError = 2,
            ErrorRetrieveData = 3,
            SQLSelectNoRows = 4,
            Unknown = 5,
        }

        /// <summary>ErrorCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ErrorCodes
        {
            ManageUIException = 1,
            NextIdentifierGetFailed = 2,
            NextIdentifierValueIncorrect = 3,
            NoRecordsFound = 4,
            ParentObjectTypeMandatoryForCreate = 5,
            ParentUINotFound = 6,
            ServerIdentifierCannotBeZero = 7,
            UIAccessibilityMandatory = 8,
            UIDescriptionAlreadyPresent = 9,
            UIDescriptionMandatory = 10,
            UserHasNoRightsToChangeAccessibility = 11,
        }

        /// <summary>ErrorLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum ErrorLevel
        {
            ERROR = 1,
        }

        /// <summary>ErrorMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum ErrorMessage
        {
            Module_Start_Failure = 1,
        }

        /// <summary>ErrorMessageCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ErrorMessageCodes
        {
            AddLogFailed = 1,
            EssentialTablesMissing = 2,
            Exception = 3,
            InvalidGroupFeatures = 4,
            InvalidLCS = 5,
            InvalidOrderId = 6,
            ModifyEnquiryNotAllowed = 7,
            ModifyQuoteNotAllowed = 15,
            NullParameter = 9,
        }

        /// <summary>ErrorMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum ErrorMessages
        {
            CHECK_OBJECT_STATUS_FOR_REVOKING = 1,
            INVALID_BOMSET_ID = 2,
            INVALID_CR_FOR_REVOKING = 3,
            INVALID_CR_NO = 4,
            INVALID_DOCUMENT_ID = 5,
            INVALID_DOCUMENT_STATUS = 6,
            INVALID_PART_ID = 7,
            INVALID_REQUEST_ID_FOR_REVOKING = 8,
            NO_OBJECTS_FOUND_TO_REVOKE = 9,
            NULL_INSTANCE_FOR_CLASS = 10,
        }

        /// <summary>ErrorNumber values as the callers name them; spellings of one name are aliases.</summary>
        public enum ErrorNumber
        {
            CyclicConnection = 1,
            EmptyDataSet = 2,
            EmptyInput = 3,
            RunTimeError = 4,
            TaskNotFound = 5,
        }

        /// <summary>Errors values as the callers name them; spellings of one name are aliases.</summary>
        public enum Errors
        {
            EXCEPTION = 1,
            NoError = 2,
        }

        /// <summary>ErrorSeverity values as the callers name them; spellings of one name are aliases.</summary>
        public enum ErrorSeverity
        {
            High = 1,
        }

        /// <summary>ErrorType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ErrorType
        {
            Applicational = 1,
            Blocking = 2,
            BusinessError = 3,
            BusinessRuleBreak = 4,
            ciError = 5,
            Common = 6,
            Critical = 7,
            Custom = 8,
            Data = 9,
            DATALOGIC = 10,
            DETAILED_ERROR_WITH_SOLUTION = 11,
            eCatastrophic = 12,
            ERROR = 13,
            Error = ERROR,
            ERRORS = 14,
            ErrProcessingFurther = 15,
            Fail = 16,
            Failure = 17,
            General = 18,
            HardError = 19,
            INFORMATION = 20,
            Information = INFORMATION,
            Logical = 21,
            Mandatory = 22,
            MessageBanker = 23,
            NonCritical = 24,
            SERVER_ERROR = 25,
            System = 26,
            SystemError = 27,
            Type2 = 28,
            Unknown = 29,
            User = 30,
        }

        /// <summary>eVendorManagement values as the callers name them; spellings of one name are aliases.</summary>
        public enum eVendorManagement
        {
            CHECK_DUPLICATE_VENDOR_REGISTER_INDEX = 1,
            GET_TEMPLATE_INFO_BY_INDEX_ID = 2,
        }

        /// <summary>EventCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum EventCodes
        {
            Exception = 1,
            SP_Change_Event_Status_SchedReassign_Error = 2,
            SP_No_Input = 3,
            SQL = 4,
        }

        /// <summary>EventLogTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum EventLogTypes
        {
            ERROR_MSG = 1,
        }

        /// <summary>Events values as the callers name them; spellings of one name are aliases.</summary>
        public enum Events
        {
            EVENT_DATA_CONSTANT = 1,
            GET_EMP_DETAILS_TO_SUBMIT = 2,
            GET_ORDERS_TO_CHARGACCESS_BY_USER = 3,
            IsValid = 4,
        }

        /// <summary>ExceptionAssessment values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExceptionAssessment
        {
            EXCPASSESSMENT_COMPLETION_RANGE_INTEGER = 1,
            EXCPASSESSMENT_EARNEDVALUE_RANGE_INTEGER = 2,
            EXCPASSESSMENT_PERCENT_RANGE = 3,
            EXCPASSESSMENT_RULE_VALIDITYCHECK = 4,
        }

        /// <summary>ExceptionMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExceptionMessages
        {
            DetailedException = 1,
        }

        /// <summary>ExceptionType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExceptionType
        {
            BIZLOGIC_EXCEPTION = 9,
            Handled = 2,
            INSUFFICIENTARGUMENTS = 3,
        }

        /// <summary>ExecuteType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExecuteType
        {
            Execute = 1,
        }

        /// <summary>ExecutionAttribute values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExecutionAttribute
        {
            EvaluatedFallBack = 1,
        }

        /// <summary>ExpenseMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExpenseMessages
        {
            // 1 is ReportMessages.LogicExceptions, the caught failure CCost.GetSpentCashFlowDetails reports in the same module: this refusal takes a number of its own.
            DataNotAvailable = 2,
        }

        /// <summary>ExtendtoChild values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExtendtoChild
        {
            ExtendChild = 1,
        }

        /// <summary>ExtentViewMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExtentViewMode
        {
            EXTEND = 1,
        }

        /// <summary>ExternalApi values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExternalApi
        {
            FIREBASE_NOTIFICATION = 1,
        }

        /// <summary>ExternalMailApproval values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExternalMailApproval
        {
            TOAPPROVE = 1,
        }

        /// <summary>ExternalMailSql values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExternalMailSql
        {
            DELETE_MAIL_BOX = 1,
            DELETE_MAIL_BOX_TRAIL = 2,
            UPDATE_MAIL_BOX = 3,
            UPDATE_MAIL_BOX_TRAIL = 4,
        }

        /// <summary>ExternalMailType values as the callers name them; spellings of one name are aliases.</summary>
        public static class ExternalMailType
        {
            public const int All = 3;
            public const int ExtAlert = 2;
            public const int External = (int)Mail.ExternalMailType.EXTERNAL; // CTender.ObsoleteTender sets EXT_MAIL_TYPE under this name; MailOperations reads it as Mail.ExternalMailType
            public const int NoContext = 4;
            public const int Sellatro = 5;
            public const int SuccessMsg = 6;
            public const int To = 0; // CCertificateOfPayment.CertifyCOP sets MAIL_MODE under this name: 0 is To (CMail.NotifyJointMeasurementSheet, .NotifyIssue)
        }

        /// <summary>ExternalMailTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExternalMailTypes
        {
            IndividualMail = 1,
        }

        /// <summary>ExternalRiskMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExternalRiskMessage
        {
            MSG_UNHANDLED_EXCEPTION = 1,
        }

        /// <summary>EXTMAIL values as the callers name them; spellings of one name are aliases.</summary>
        public enum EXTMAIL
        {
            JMSAPPROVAL = 1,
        }

        /// <summary>EXTMailActionType values as the callers name them; spellings of one name are aliases.</summary>
        public enum EXTMailActionType
        {
            Alert = 1,
        }

        /// <summary>ExtMailsFor values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExtMailsFor
        {
            VENDOR = 1,
        }

        /// <summary>EXTMailType values as the callers name them; spellings of one name are aliases.</summary>
        public enum EXTMailType
        {
            EXCLUDE_LOGIN_CHECK = 1,
        }

        /// <summary>ExtMailType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExtMailType
        {
            Approve_TRQ = 2,
            INTERNAL = (int)Mail.ExternalMailType.INTERNAL, // CRiskManagement.CloseRiskAction sets EXT_MAIL_TYPE under this name; MailOperations reads it as Mail.ExternalMailType
            mSingleMail = 4,
        }

        /// <summary>ExtOutMailTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ExtOutMailTypes
        {
            NOTIFICATION_MAIL = 1,
        }
    }
}
