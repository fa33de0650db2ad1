using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Index 0.</summary>
        public const int m_iSTR_INDX_0 = 0;

        /// <summary>Index 1.</summary>
        public const int m_iSTR_INDX_1 = 1;

        /// <summary>Index 100.</summary>
        public const int m_iSTR_INDX_100 = 100;

        /// <summary>MAIL groups the enums below.</summary>
        public static class MAIL
        {
            /// <summary>DBOperationMessages values as the callers name them; spellings of one name are aliases.</summary>
            public enum DBOperationMessages
            {
                FAIL_TO_GET_MAIL_INFO_RECORD = 1,
            }
        }

        /// <summary>MailAccount groups the enums below.</summary>
        public static class MailAccount
        {
            /// <summary>DataTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum DataTypes
            {
            }
        }

        /// <summary>MailAdditionalInfo values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailAdditionalInfo
        {
            VENDOR_ORIGIN_MAIL = 1,
        }

        /// <summary>MailAttachment values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailAttachment
        {
            DOC_ASSODOC = 1,
            IDOC_ID = 2,
            MAIL_ID = 3,
            PROCESS_ID = 4,
            REV_NO = 5,
            WRENCH_DOC = 6,
        }

        /// <summary>MailBee groups the enums below.</summary>
        public static class MailBee
        {
            /// <summary>Enums groups the mail kinds of the mail library as the mail header stores them.</summary>
            public static class Enums
            {
                /// <summary>Body format of a mail (mailHeader.CONTENT_TYPE): the same values as Mail.ContentTypes.</summary>
                public enum MailMessageBodyFormat
                {
                    Html = (int)Mail.ContentTypes.HTML,
                    PlainText = 0,
                }
            }
            /// <summary>Mime values as the callers name them; spellings of one name are aliases.</summary>
            public enum Mime
            {
            }
        }

        /// <summary>MailContent values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailContent
        {
            HTML = 1,
        }

        /// <summary>MailContentAddIn values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailContentAddIn
        {
            RiskActionPane = 1,
        }

        /// <summary>MailContentType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailContentType
        {
            Attachment = 1,
            FIXED = 2,
            Internal = 3,
            JOB_SPECIFIC = 4,
            SINGLE_ENTITY = 6,
        }

        /// <summary>MailDetailsLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailDetailsLevel
        {
            eRegularMail = 1,
        }

        /// <summary>MailEngineOptions values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailEngineOptions
        {
            MailOut = 1,
        }

        /// <summary>MailExtType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailExtType
        {
            Workflow = 1,
        }

        /// <summary>MailManager values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailManager
        {
            EWS = 1,
            IMAP = 2,
            MSGraph = 3,
            POP = 4,
        }

        /// <summary>MailMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailMessage
        {
            CustomException = 1,
            InvalidMail = 2,
            InvalidRequestObject = 3,
            MailSendFailed = 4,
            mInvalidObjectType = 5,
            NullValues = 6,
        }

        /// <summary>MailMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailMessages
        {
            ERR_MAIL_GENERATED = 1,
            ERR_MISSING_INPUTS = 2,
            ExceptionOccurred = 3,
            InvalidMailID = 4,
        }

        /// <summary>MailMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailMode
        {
            BCC = 2, // the recipient modes as the first commit's framers write MAIL_MODE: 0 To, 1 Cc, 2 Bcc (CMail.NotifyJointMeasurementSheet, .NotifyIssue, .SendMailUsingSMTP)
            CC = 1,
            HyperLink = 3,
            Normal = 4,
            Send = 5,
            TO = 0,
            To = TO,
        }

        /// <summary>MailModeType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailModeType
        {
            CC = 1, // MAIL_MODE 1 is Cc, 0 To (CMail.NotifyJointMeasurementSheet, .NotifyIssue)
            TO = 0,
        }

        /// <summary>MailMsgType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailMsgType
        {
            BODY_HTML = 1,
        }

        /// <summary>MailOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailOperation
        {
            eUnknown = 1,
            Finish = 2,
            Offhold = 3,
            Pipeline = 4,
            PipelineOffhold = 5,
            SendTender_Bid_Submission_Reply = 6,
            SendTender_CloseWithAwardPending = 7,
            SendTender_Closure = 8,
            SendTender_Invitation = 9,
            SendTender_Obsolete = 10,
            SendTender_POIssued = 11,
            SendTender_Publishing = 12,
            SendTender_Reminder = 13,
            SendTender_Republishing = 14,
            StageProcess = 15,
            Task = 16,
            VendorTenders = 17,
            WorkFlow = 18,
        }

        /// <summary>MailOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailOperations
        {
            MailBulkSendAndLog = 1,
        }

        /// <summary>MailOperationTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailOperationTypes
        {
            ReprocessRejectMsg = 1,
        }

        /// <summary>MailParameterSubType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailParameterSubType
        {
            Enterprise = 1,
        }

        /// <summary>MailPriority values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailPriority
        {
            eNotSpecified = 1,
        }

        /// <summary>MailPriorityType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailPriorityType
        {
            Urgent = 1,
        }

        /// <summary>MailProtocol values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailProtocol
        {
            IMAP = 1,
            POP3 = 2,
        }

        /// <summary>MailQueue values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailQueue
        {
            DATE_SENT = 1,
            EXT_MAIL_PENDING = 2,
            MAIL_FROM = 3,
            MAIL_ID = 4,
            MESSAGE = 5,
            OPERATION_ID = 6,
            PRIORITY = 7,
            SUBJECT = 8,
            SUB_OPERATION_ID = 9,
        }

        /// <summary>MailRecipients values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailRecipients
        {
            FOLDER_ID = 1,
            LOGIN_NAME = 2,
            MAIL_ID = 3,
            MAIL_MODE = 4,
            MAIL_STATUS = 5,
            MAIL_TO = 6,
            NOTIFICATION_STATUS = 7,
        }

        /// <summary>MailRecipientsExternal values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailRecipientsExternal
        {
            EXTERNAL_EMAIL_ID = 1,
        }

        /// <summary>MailSettings values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailSettings
        {
            ENABLE_SUBJECT_PREFIX = 1,
            OPERATION_ID = 2,
        }

        /// <summary>MailSql values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailSql
        {
            GET_TOT_DURAT_FRM_BATCH = 1,
            GET_WEEK_NO_FROM_BATCH = 2,
            SELECT_BATCH_USER_FROM_MAIL_BOX = 3,
            SELECT_MAIL_FROM_MAIL_BOX = 4,
            SELECT_MAIL_PREFIX_CONFIG = 5,
            TRUNCATE_MAIL_WORK_DIRECTORY = 6,
            UPDATE_BATCH_MAIL_OBJECT = 7,
            UPDATE_MAIL_BOX = 8,
            UPDATE_SUBJECT_MESSAGE_IN_BATCH_MAIL = 9,
        }

        /// <summary>MailSQLType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailSQLType
        {
            MAIL_SETTINGS = 1,
        }

        /// <summary>MailSubOperationADHOC values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailSubOperationADHOC
        {
            Completed = 1,
            HoldCompleted = 2,
            Initiate = 3,
            ManagerReassign = 4,
            Offhold = 5,
            Onhold = 6,
            ProcessUpdate = 7,
            Redirected = 8,
        }

        /// <summary>MailSubOperationDocument values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailSubOperationDocument
        {
            Completed = 1,
            HoldCompleted = 2,
            ManagerReassign = 3,
            Offhold = 4,
            Onhold = 5,
            ProcessUpdate = 6,
            QRInitiate = 7,
            Redirected = 8,
        }

        /// <summary>MailSubOperationPipeline values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailSubOperationPipeline
        {
            ADHOCHoldCompleted = 1,
            ADHOCInitiate = 2,
            ADHOCOffhold = 3,
            ADHOCOnhold = 4,
            ADHOCStageProcessUpdate = 5,
            HoldCompleted = 6,
            Offhold = 7,
            Onhold = 8,
            QRHoldCompleted = 9,
            QROffhold = 10,
            QRStageHoldCompleted = 11,
            QRStageOffhold = 12,
            QRStageProcessUpdate = 13,
            QRStart = 14,
            StageHoldCompleted = 15,
            StageOffhold = 16,
            StageProcessUpdate = 17,
            Start = 18,
        }

        /// <summary>MailSubOperationTask values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailSubOperationTask
        {
            Completed = 1,
            HoldCompleted = 2,
            Initiate = 3,
            ManagerReassign = 4,
            Offhold = 5,
            Onhold = 6,
            ProcessUpdate = 7,
            Redirected = 8,
        }

        /// <summary>MailSystem values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailSystem
        {
            MAIL_FAILED = 1,
        }

        /// <summary>MailTrigger values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailTrigger
        {
            STAGE_END = 1,
            STAGE_START = 2,
            Status = 3,
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>MailType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailType
        {
            INTERNAL = (int)CEnumerator.Mail.ExternalMailType.INTERNAL, // CAccessControl.GetTemporaryPassword sets EXT_MAIL_TYPE under this name; MailOperations reads it as Mail.ExternalMailType
            Internal = INTERNAL,
            Outlook = 3,
            Advanced = 4,
        }
    }

    public partial class CEnumerator
    {

        /// <summary>MAILTYPE values as the callers name them; spellings of one name are aliases.</summary>
        public enum MAILTYPE
        {
            OTHERTEXT = 1,
        }

        /// <summary>MakeSelection values as the callers name them; spellings of one name are aliases.</summary>
        public enum MakeSelection
        {
            // CWorkflow.IsWFDocumentFileUploaded sets IS_FINAL_TRANSMITTAL with it; CWorkflow.ValidateSend/.ProcessRoute read 1 as a final transmittal and CTransmittal.Release writes 0 for none.
            NO = 0,
        }

        /// <summary>ManageAddressBookEmailAddressMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum ManageAddressBookEmailAddressMessage
        {
            EMAIL_ADDRESS_ALREADY_EXISTS = 1,
            EMPTY_EMAIL_ADDRESS = 2,
            EMPTY_EMAIL_NAME = 3,
            INVALID_EMAIL_ADDRESS = 4,
        }

        /// <summary>ManageAddressBookQuery values as the callers name them; spellings of one name are aliases.</summary>
        public enum ManageAddressBookQuery
        {
            GET_EMAIL_ADDRESS = 1,
            GET_TOTAL_COUNT_EMAIL_ADDRESS = 2,
        }

        /// <summary>ManageMsgAccess values as the callers name them; spellings of one name are aliases.</summary>
        public enum ManageMsgAccess
        {
            BIZ_NULL_INPUT = 1,
            BIZ_UPDATE_FAIL = 2,
        }

        /// <summary>Manager values as the callers name them; spellings of one name are aliases.</summary>
        public enum Manager
        {
            CURRENT = 1,
        }

        /// <summary>ManageUsersColumns values as the callers name them; spellings of one name are aliases.</summary>
        public static class ManageUsersColumns
        {
            public const string LOGIN_ID = "LOGIN_ID";
            public const string LOGIN_NAME = "LOGIN_NAME";
        }

        /// <summary>MappingStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum MappingStatus
        {
            Mapped = 1,
        }

        /// <summary>MarkerValues values as the callers name them; spellings of one name are aliases.</summary>
        public enum MarkerValues
        {
            eTRUE = 1,
        }

        /// <summary>Master groups the enums below and the numbers callers read from it directly.</summary>
        public static class Master
        {
            public const int M_MASTER = 1;
            /// <summary>Origins values as the callers name them; spellings of one name are aliases.</summary>
            public enum Origins
            {
                Vendor = 1,
            }
            /// <summary>PropertyTypeLov values as the callers name them; spellings of one name are aliases. A registration's
            /// template property kinds: ValidateManageVendorRegistrationTemplate checks a Select property's values as
            /// specialisations and a MultiSelect one's as locations, the kinds CertifyVendorRegistration reads back as these.</summary>
            public enum PropertyTypeLov
            {
                Location = CEnumerator.PropertyType.MultiSelect,
                Specialisation = CEnumerator.PropertyType.Select,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                SelectGenericDocs = 30077,
            }
            /// <summary>User values as the callers name them; spellings of one name are aliases.</summary>
            public enum User
            {
                USER_SELECT_BY_LIST_OF_ID = 1,
            }
        }

        /// <summary>MASTER_SQLS values as the callers name them; spellings of one name are aliases.</summary>
        public enum MASTER_SQLS
        {
            GET_TABLE_DETAIL = 1,
        }

        /// <summary>MasterColumn values as the callers name them; spellings of one name are aliases.</summary>
        public enum MasterColumn
        {
            DATA_TYPE = 1,
            OPERATOR = 2,
            PROCESS_ID = 3,
        }

        /// <summary>MasterData groups the enums below and the numbers callers read from it directly.</summary>
        public static class MasterData
        {
            public const int DELETE_FROM_CONFIG_TABLES = 1;
            public const int FAILEDTO_GET_CONFIGTABLENAME = 2;
            public const int GET_TABLENAME_FROM_COLUMNID = 3;
            public const int MessageMasterInsert = 4;
            public const int RequiredInfoNotPassed = 5;
            /// <summary>MessageIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageIndex
            {
                Failed = 1,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                MD_GET_RFI_TYPE = 1,
            }
        }

        /// <summary>MasterHeaderDetails values as the callers name them; spellings of one name are aliases.</summary>
        public enum MasterHeaderDetails
        {
            HEADER_AND_DETAILS = 1,
            HEADER_ONLY = 2,
        }

        /// <summary>MasterMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum MasterMessages
        {
            MSG_EXCEPTION = 1,
        }

        /// <summary>MasterObjectConfig values as the callers name them; spellings of one name are aliases.</summary>
        public enum MasterObjectConfig
        {
            CONF_AUTHENTICATION_METHOD = 1,
            CONF_AUTHENTICATION_TYPE = 2,
            CONF_AUTH_RUN_TIME = 3,
            CONF_DOMAIN_AUTHENTICATION_METHOD = 4,
            CONF_DOMAIN_AUTHENTICATION_TYPE = 5,
            CONF_DOMAIN_AUTH_RUN_TIME = 6,
            CONF_DOMAIN_OTP_SOURCE = 7,
            CONF_DOMAIN_OVERRIDE_OTP_SOURCE = 8,
            CONF_DOMAIN_REPLY_URL = 9,
            CONF_OTP_SOURCE = 10,
            CONF_OVERRIDE_OTP_SOURCE_BY_USER = 11,
            CONF_REPLY_URL = 12,
            CONF_USER_OTP_SOURCE = 13,
            CONF_USER_OVERRIDE_OTP_SOURCE = 14,
            CONF_WHITELIST_ADD_TO_WHITE_LIST = 15,
        }

        /// <summary>MasterOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum MasterOperations
        {
            INSERT = 0,
        }

        /// <summary>MasterOperationTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum MasterOperationTypes
        {
            add = 1,
            remove = 2,
        }

        /// <summary>MasterOperationValues values as the callers name them; spellings of one name are aliases.</summary>
        public enum MasterOperationValues
        {
            GENEALOGY = 1,
        }

        /// <summary>MasterPageIdentifier values as the callers name them; spellings of one name are aliases.</summary>
        public enum MasterPageIdentifier
        {
            // ProcessNCR logs a status change under it, where CreateNCR and UpdateNCR log the NCR under the literal 71.
            NCR = (int)CDBEnumManager.EnumObjectType.NCR,
        }

        /// <summary>MasterSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum MasterSQL
        {
            CLASS_CHAR_QUALIFIER_DEL = 1,
            CLASS_CUSTOM_MSTR_DELETE = 2,
            CLASS_CUSTOM_MSTR_SEL = 3,
            CLASS_CUSTOM_MSTR_UPDATE = 4,
            CLASS_REVISE_INHERIT_CUSTOM_SEL = 5,
            DeleteTemplateDetails = 6,
            DeleteTemplateDetails1 = 7,
            DeleteTemplateDetails2 = 8,
            DeleteTemplateHeader = 9,
            DeleteTemplateMoreInfo = 10,
            DeleteTemplateMoreInfo2 = 11,
            DeleteTemplateMoreInfo3 = 12,
            DeleteTemplateMoreInfo4 = 13,
            DeleteWorkflowActivityAlone = 14,
            DeleteWorkflowTemplateDetails = 15,
            DeleteWorkflowTemplateHeader = 16,
            GetMailTemplateById = 17,
            GetTemplateDetails = 18,
            GetTemplateMasterList = 19,
            GetTemplatePropertiesList = 20,
            GetTemplatePropertyLOVList = 21,
            ReadPlaceHoldersXML = 22,
            UpdateTemplateDetails1 = 23,
            UpdateTemplateDetails2 = 24,
            UpdateTemplateHeader = 25,
            UpdateTemplateMoreInfo1 = 26,
            UpdateTemplateMoreInfo2 = 27,
        }

        /// <summary>MasterSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum MasterSQLs
        {
            TaskMaster_Del_PreviousPasswords = 30078,
            TaskMaster_Get_Least_AssigningDate = 2,
            TaskMaster_Get_Old_User_Information = 3,
            TaskMaster_Get_PasswordChanging_Configuration = 30079,
            TaskMaster_Sel_Users = 30080,
            Task_Update_For_Password_Change = 6,
        }

        /// <summary>MastersSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum MastersSQL
        {
            GET_ALL_MASTER_QUERIES = 1,
            GET_DETAILS = 2,
            GET_SPECIFIC_MASTER_QUERIES = 3,
        }

        /// <summary>MastersSubModule values as the callers name them; spellings of one name are aliases.</summary>
        public enum MastersSubModule
        {
            ORIGIN = 1,
        }

        /// <summary>MasterType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MasterType
        {
            ENTITY_OPERATION_FAILED = 1,
            INVALID_PROCESS_ID = 2,
            MASTER_DETAILS_NOT_CONFIGURED = 3,
            MASTER_INVALID_INPUT_XML_FORMAT = 4,
            MASTER_INVALID_MASTER_ID = 5,
            VALIDATION_FIELD_EMPTY = 6,
            VALIDATION_FIELD_MANDATORY = 7,
        }

        /// <summary>MathOperator values as the callers name them; spellings of one name are aliases.</summary>
        public enum MathOperator
        {
            Subtract = 1,
        }

        /// <summary>MatrixListItemOperationType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MatrixListItemOperationType
        {
            Add = 1,
            Remove = 2,
            Reopen = 3,
            Update = 4,
        }

        /// <summary>MatSpec values as the callers name them; spellings of one name are aliases.</summary>
        public enum MatSpec
        {
        }

        /// <summary>MeetingAccessType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MeetingAccessType
        {
            F = 1,
        }

        /// <summary>MeetingAction values as the callers name them; spellings of one name are aliases.</summary>
        public enum MeetingAction
        {
            GetPreviousScheduledMeetingUsers = 1,
        }

        /// <summary>MeetingAssociateType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MeetingAssociateType
        {
            // A minute's document attachment: CreateMinute (CMeeting.CreateMinute) looks up its revision at OBJECT_TYPE 0.
            DOCUMENT = 0,
            MEETING = 2,
        }

        /// <summary>MeetingMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum MeetingMessages
        {
            ERR_INVALID_EXTERNAL_RESOURCE = 1,
            ERR_MISSING_INPUTS = 2,
            Minutes = 3,
        }

        /// <summary>MeetingStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum MeetingStatus
        {
            Accepted = 1,
            Cancelled = 2,
            Closed = 3,
            Completed = 4,
            Farewell = Scheduled,
            InProgress = 6,
            Open = Scheduled,
            Saved = 8,
            Scheduled = 1,
        }

        /// <summary>MeetingTemplate values as the callers name them; spellings of one name are aliases.</summary>
        public enum MeetingTemplate
        {
            EXTERNAL_RESOURCE_AUTHENTICATION = 1,
        }

        /// <summary>MeetingUserType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MeetingUserType
        {
            CHAIRED_BY = 1,
            CONDUCTED_BY = 2,
            CREATED_BY = 3,
            creator = 4,
            EXTERNAL = 5,
            protagonist = 6,
            user = 7,
        }

        /// <summary>MeetingUserTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum MeetingUserTypes
        {
            Approver = 4,
            Chairperson = 2,
            Organizer = Meeting.MeetingUser.Organizer,
        }

        /// <summary>Menu groups the enums below.</summary>
        public static class Menu
        {
            /// <summary>MsgNo values as the callers name them; spellings of one name are aliases.</summary>
            public enum MsgNo
            {
                WRENCH_EXCEPTION = 1,
                WRENCH_VOID_CALL = 2,
            }
        }

        /// <summary>MenuEnum values as the callers name them; spellings of one name are aliases.</summary>
        public enum MenuEnum
        {
            TENDER = 1,
        }

        /// <summary>MenuItem values as the callers name them; spellings of one name are aliases.</summary>
        public enum MenuItem
        {
            Cost_JMS = 1,
        }

        /// <summary>MermaidMailType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MermaidMailType
        {
            WARNING = 1,
        }

        /// <summary>Message groups the enums below and the numbers callers read from it directly.</summary>
        public static class Message
        {
            public const int Already_Exists = 1;
            public const int BIZLOGIC_COMMON_EXCEPTION = 2;
            public const int BIZLOGIC_RISK_ID_REQUIRED_INFO = 3;
            public const int CANNOT_ISSUE_TENDER = 4;
            public const int COPNotFound = 5;
            public const int CurrencyNotFound = 6;
            public const int Custom_Messages_Empty = 7;
            public const int DuplicateAttachment = 8;
            public const int DuplicateInvoice = 9;
            public const int Empty_Dataset = 10;
            public const int Exception = 11;
            public const int FileNameRequired = 12;
            public const int INPUT_DATASET_NOT_INITIALISED = 13;
            public const int INTERNAL_EMAIL_NA = 14;
            public const int InvalidCertifiedOnDate = 15;
            public const int InvalidCOPStatus = 16;
            public const int InvalidInvoiceAmount = 17;
            public const int InvalidInvoiceDate = 18;
            public const int INVALID_LOG_DATE_APPSERV = 19;
            public const int INVALID_LOG_DATE_FIELD = 20;
            public const int INVALID_LOG_DECIMAL_FIELD = 21;
            public const int INVALID_LOG_DETAILS = 22;
            public const int INVALID_LOG_NUMERIC_FIELD = 23;
            public const int INVALID_LOG_SEARCH_OPERATOR = 24;
            public const int InvalidPaymentStatus = 25;
            public const int MissingDocument = 26;
            public const int MissingFile = 27;
            public const int MissingPaymentTerm = 28;
            public const int NoDataObject = 29;
            public const int NO_INPUT_DATA = 30;
            public const int Not_An_Admin = 31;
            public const int OtherMessage = 32;
            public const int Property_Group_Schema_Is_Empty = 33;
            public const int RefNumberCOPExists = 34;
            public const int ValueNotFound = 35;
            public const int VENDOR_CANT_BE_SELECTED = 36;
            public const int VENDOR_NOT_FOUND = 37;
            public const int VENDOR_USER_NOT_FOUND = 38;
            public const int ZERO_PARAM_DESCRIPTION = 39;
            /// <summary>Application values as the callers name them; spellings of one name are aliases.</summary>
            public enum Application
            {
                // 1 is Common.NO_DATA_AVAILABLE, which CWorkBreakdownStructure.GetTaskDetails also asks of ManageWorkBreakdownStructure: this one takes a number of its own.
                INVALID_OPERATION = 14,
                NO_DATA_AVAILABLE = 2,
            }
            /// <summary>Code values as the callers name them; spellings of one name are aliases.</summary>
            public enum Code
            {
                ExceptionGeneric = 15,
                InputNotExist = 9,
            }
            /// <summary>Common values as the callers name them; spellings of one name are aliases.</summary>
            public enum Common
            {
                NO_DATA_AVAILABLE = 1,
                SERVICE_ERROR = 2,
                InvalidParameters = 3,
                NoDataFound = NO_DATA_AVAILABLE,
            }
            /// <summary>GeneralType values as the callers name them; spellings of one name are aliases.</summary>
            public enum GeneralType
            {
                Internal = 1,
            }
            /// <summary>ManageWorkBreakdownStructure values as the callers name them; spellings of one name are aliases.</summary>
            public enum ManageWorkBreakdownStructure
            {
                // 1 and 2 are Message.Common's NO_DATA_AVAILABLE and SERVICE_ERROR, which CWorkBreakdownStructure.GetTaskDetails also asks of this
                // module: these two take numbers of their own.
                ACTION_ITEM_NOT_FOUND = 12,
                CORRESPONDENCE_NOT_FOUND = 13,
                GENEALOGY_NOT_FOUND = 3,
                GET_TASK_FAILED = 4,
                LOG_NOT_FOUND = 5,
                NO_RESOURCE_DETAILS = 6,
                NO_RULE_SET_CRITERIA = 7,
                OLD_REVISIONS_NOT_FOUND = 8,
                RELATED_FILE_NOT_FOUND = 9,
                RELATED_ITEM_NOT_FOUND = 10,
                WBS_TASK_EVENTLOG_DETAILS_NOT_FOUND = 11,
            }
            /// <summary>Type values as the callers name them; spellings of one name are aliases.</summary>
            public enum Type
            {
                Error = 1,
            }
            /// <summary>Master values as the callers name them (CMaster.UpdateRiskConsequence.cs).</summary>
            public enum Master
            {
                ExistInAnotherMaster = 4,
            }
            /// <summary>System values as the callers name them (CMaster.UpdateRiskConsequence.cs).</summary>
            public enum System
            {
                ApplicationError = 5,
            }
        }

        /// <summary>Message_Id values as the callers name them; spellings of one name are aliases.</summary>
        public enum Message_Id
        {
            FOLDER_ID_NOT_AVAILABLE = 1,
            OBJECT_IS_NULL = 2,
            SYSTEM_ERROR = 3,
        }

        /// <summary>MessageBank groups the enums below and the numbers callers read from it directly.</summary>
        public static class MessageBank
        {
            public const int Exception = 1;
            public const int FetchingPackageSubId = 2;
            public const int GetNextIdSQL = 3;
            public const int InvalidIdentifier = 4;
            public const int InvalidInfoFromUser = 5;
            public const int InvalidPackageId = 6;
            public const int InvalidServerId = 7;
            public const int NotBeingReviewedByYou = 8;
            public const int SqlError = 9;
            /// <summary>BizLogic values as the callers name them; spellings of one name are aliases.</summary>
            public enum BizLogic
            {
                DocumentDoesNotExist = 15,
                Exception = 9,
                InputNotSpecified = 3,
                UnableToPerformRequestedOperationBecauseTheDocumentIsCheckedOut = 4,
                UnableToProcessRequest = 5,
                UnableToRetrieveData = 6,
            }
            /// <summary>Utilities values as the callers name them; spellings of one name are aliases.</summary>
            public enum Utilities
            {
                NoTableExistsInInputDataset = 1,
                UnableToExecuteSQL = 2,
            }
            /// <summary>ObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectType
            {
                TYPE_MASTER = 1,
            }
            /// <summary>Operation values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operation
            {
                CREATE = 1,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                MandatoryParameter = 9,
                CatchLog = 15,
                NoDataReturnedFromDatabase = 3,
                InvalidInputDataset = 4,
            }
            /// <summary>Security numbers (messages and queries of Modules.Security).</summary>
            public enum Security
            {
                InvalidInputDataSet = 20400,
                Unhandled = 20401,
                InvalidApplyToAllInGenealogyFlag = 20506,
                ObjectNotFound = 20507,
                SomeGroupInvalid = 20508,
                SomeUserInvalid = 20509,
                UserOrGroupInputMissing = 20510,
                ValidateGroups = 20511,
                ValidateUsers = 20512,
            }
            /// <summary>Task schedule messages (numbers of the message bank).</summary>
            public enum TaskSchedule
            {
                WrongNumberOfInputTables = 20402,
            }
        }

        /// <summary>MessageBankMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageBankMessages
        {
            InvalidInput = 1,
            Unexpected = 2,
        }

        /// <summary>MessageBankMsgCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageBankMsgCodes
        {
            GENERIC_EXCEPTION = 1,
            PERSONALFLDR_NO_FOLDER = 2,
            PERSONALFLDR_REQ = 3,
            PERSONALFLDR_RULE_NO_EXIST = 4,
            PERSONALFLDR_TECHDATA_PROVIDER_MISSING = 5,
        }

        /// <summary>MessageBankTable values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageBankTable
        {
            MsgError = 9,
            MsgModuleError = 2,
        }

        /// <summary>MessageBiz values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageBiz
        {
            DUPLICATE_USERS_ADD_VIEW_RESOURCES = 9,
            DUPLICATE_USERS_REMOVE_VIEW_RESOURCES = 15,
            MISSING_INPUT_XML_DATASET = 3,
            UNHANDLED_EXCEPTION = 4,
            USER_INPUT_OR_DB_DATA_NOT_AVAILABLE = 5,
        }

        /// <summary>MessageCategory values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageCategory
        {
            Err = 1,
            REQUEST_PARAMETER_MISSING = 2,
            UNKNOWN_EXCEPTION = 3,
        }

        /// <summary>MessageClass values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageClass
        {
            BlackBox = 1,
            BUSINESS_ERROR = 2,
            Debugging = 3,
        }

        /// <summary>MessageClassCode values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageClassCode
        {
            eError = 1,
        }

        /// <summary>MessageCode values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageCode
        {
            Common_DataEstablish_Err = 1,
            Common_DataEstablish_Failed = 2,
            E_DATA_NOT_AVAILABLE = 3,
            E_DUPLICATE_ROW_EXISTS = 4,
            eEntryNotExists = 5,
            E_Exception = 6,
            eException = E_Exception,
            E_FILE_TMPLT_ALR_EXIST = 7,
            E_INVALID_DATA = 8,
            E_InvalidFunctionParameter = 9,
            eNoDocumentsAttachedError = 10,
            eOutOfContextMsg = 11,
            Error = 12,
            ExceptionError = 13,
            GENERALEXCEPTIONMESSAGE = 14,
            GENERIC_MESSAGE = 15,
            GET_SCHEMA_FAILED = 16,
            InformQueryExecutionFail = 17,
            INPUT_DS_EMPTY = 18,
            INPUT_DS_IS_EMPTY = 19,
            INPUT_DS_IS_NULL = 20,
            INVALIDDATA_MSG = 21,
            MANAGE_FAILED = 22,
            MsgAllValidResources_Required = 23,
            MsgDefaultDisList_Already_Exist = 24,
            MSG_DESIGN_RELEASE = 25,
            MsgDisList_Already_Exist = 26,
            MsgDL_DESC_Required = 27,
            Msg_Duplicate_Value = 28,
            MSG_EXCEPTION = 29,
            MSG_FAILED_TO_MODIFY_RECORD = 30,
            MSG_GET_BY_ID = 31,
            MSG_INVALID_INPUT_PARAMETER = 32,
            MSG_NOT_EXIST_IN_DB = 33,
            MSG_NOT_FOUND_IN_DB = 34,
            MSG_PARAMETER_IS_NULL = 35,
            MSG_RELEASED_VERSION = 36,
            MSG_TRANSACTION_FAILED = 37,
            MSG_UPDATE = 38,
            MsgUser_Does_Not_Exist_MasterData = 39,
            MsgUsergroup_Does_Not_Exist = 40,
            NGEN_ONLY_INTEGERS = 41,
            NGEN_VALUE_ALREAYDY_EXISTS = 42,
            NGEN_VALUE_TOO_LONG = 43,
            NUMBER_GE_INVALID = 44,
            QA062 = 45,
            QA063 = 46,
            QA064 = 47,
            QA065 = 48,
            QA066 = 49,
            QA067 = 50,
            S_Invalid_Object = 51,
            SYSTEM_ERROR = 52,
            UnknownError = 53,
            user_Exisit = 54,
        }

        /// <summary>MessageCodeTender values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageCodeTender
        {
            PARAM_OBJECT_ISNULL = 1,
        }

        /// <summary>MessageCommon values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageCommon
        {
            BIZLOGIC_DBFETCH_FAILED = 1,
            DEVELOPMENT_ERROR = 9,
        }

        /// <summary>MessageCondition values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageCondition
        {
            Intermediate = 1,
        }

        /// <summary>MessageConstants values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageConstants
        {
            CALENDAR_ID_DONT_EXISTS = 8430,
            DUPLICATE_USER_ID_FOUND = 8429,
            ERROR_CREATING_WF_TEAM = 8403,
            ORIGINS_DONT_EXIST = 8404,
            TEAM_MASTER_NAME_ALREADY_EXIST = 8405,
            TEAM_MASTER_NAME_CANT_BE_NULL = 8406,
            UPDATE_FAILED = 7,
            WF_ID_DOES_NOT_EXIST = 8428,
            WF_ID_NOT_ACTIVE = 8409,
            WF_ID_STAGE_ID_DOESNOT_EXIST = 8410,
            WF_ID_STAGE_PROPERTIES_DOES_NOT_EXIST = 8411,
            WF_TEAM_LINK_ID_CANT_BE_LESS_THAN_ONE = 8431,
            WF_TEAM_LINK_ID_DOES_NOT_EXIST = 8432,
            WF_TEAM_MST_ID_CANT_BE_LESS_THAN_TWO = 8420,
            WF_TEAM_USER_DONT_EXIST = 8415,
            WF_TEAM_USER_DONT_EXIST_2 = 8416,
            WF_UGCONFIG_GROUP_DONT_EXISTS = 8417,
        }

        /// <summary>MessageContents values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageContents
        {
            MESSAGE_CONTENT_ID = 1,
        }

        /// <summary>MessageDetailLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageDetailLevel
        {
            StackTrace = 1,
        }

        /// <summary>MessageDisplayMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageDisplayMode
        {
            ValidationSummary = 1,
        }

        /// <summary>MessageDispOption values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageDispOption
        {
            DisplayMessageBox = 1,
        }

        /// <summary>MessageDispOptions values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageDispOptions
        {
            PopupMessage = 1,
        }

        /// <summary>MessageEnviroment values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageEnviroment
        {
            BizTalk = 1,
        }

        /// <summary>MessageEvent values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageEvent
        {
            Create = 1,
        }

        /// <summary>MessageHandlers values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageHandlers
        {
            CompleteCriticalAttendees_ValidationError_MeetingProcess = 1,
            Error_For_Process_Meeting = 2,
            InvalidParameter_InvalidParameterActivity = 3,
            Meeting_FailedValidation = 4,
            NoRecordExists = 5,
            ProcessMeeting_InvalidMeeting = 6,
            ProcessMeeting_MinuteForthisMeetingNotFound = 7,
            ProcessMeeting_Validation_AgendaInCompletedState = 8,
            ProcessMeeting_Validation_OnlyApproversCanProcess = 9,
            ProcessMeeting_Validation_OnlyChairpersonCanProcess = 10,
            ProcessMeeting_Validation_StatusIsNotApproved = 11,
        }

        /// <summary>MessageId values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageId
        {
            EXCEPTION = 1,
            GeneralException = 2,
            ORDER_DETAIL_REQUIRED = 3,
            PROVIDE_FROM_AND_TO_DATE = 4,
            USERS_COLLECTION_EMPTY = 20159,
            INVALID_USER_ID = 20160,
            USER_ARE_ALREADY_EXISTS_WITH_SAME_GROUPCODE = 20161,
            DELETE_OPERATION_NOT_PERMITTED = 20162,
            INVALID_USER_LOGIN_CRITERIA = 20163,
            INVLAID_USER_ID_WITH_GROUP_CODE = 20164,
            USERNAME_NOT_EXISTS = 20165,
            CATCH_EXCEPTION_BLOCK_MSG = 20166,
            ONLY_ADMIN_CAN_ADD_EDIT_ADMIN_USERS = 20167,
        }

        /// <summary>MessageID values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageID
        {
            CUSTOMUI_DOES_NOT_EXIST_IN_DATABASE = 1,
            DSINPUT_NULL = 2,
            DTD_MSG_100001 = 3,
            DTD_MSG_100004 = 4,
            DTD_MSG_100112 = 5,
            DTD_MSG_100113 = 6,
            DTD_MSG_100114 = 7,
            DTD_MSG_100115 = 8,
            DTD_MSG_100116 = 9,
            DTD_MSG_180009 = 10,
            EDM_ACL_TYPE_EMPTY = 11,
            HAVENT_PERMISSION_TO_UPDATE = 12,
            INVALID_EXCEPTION = 13,
            INVALID_GROUPS = 14,
            INVALID_INPUT = 15,
            INVALID_USER = 16,
            LIVESECURITY_INVALID = 17,
            METHOD_FAILURE = 18,
            msgGenericRequestDenied = 19,
            msgGenericSpecifyAValue = 20,
            msgGenericUnknowError = 21,
            NOT_ADMIN_USER = 22,
            PRIVATE_UI_CANNOT_DELETED = 23,
            PRIVATE_UI_CANNOT_UPDATED = 24,
            SDDSERVER_ERROR = 25,
            SECURITY_INVALID = 26,
            TENDERSECURITY_INVALID = 27,
            UI_ASSIGNED_TO_OBJECT_CANNOT_REMOVED = 28,
            UNSPECIFIED_MODULE = 29,
            ZENDAVO_WRENCH_PARM_MISSING_MSG_ID = 30,
            msgDefectManagementInvalidCounter = 31,
            msgDefectManagementInvalidServerId = 32,
            msgDefectManagementCannotMakeGlobalCounter = 33,
        }

        /// <summary>MessageIds values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageIds
        {
            IDS_DOES_NOT_EXIST = 1,
            IDS_EXCEPTION = 2,
            IDS_INVALID_INPUT = 3,
        }

        /// <summary>MessageImportance values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageImportance
        {
            Essential = 1,
            Low = 2,
        }

        /// <summary>MessageIndexes values as the callers name them (UICU message N for ..._000N: UICU 2 is a literal of its own); spellings of one name are aliases.</summary>
        public enum MessageIndexes
        {
            MNG_UI_ITEM_MSG_ERR_0001 = 1,
            MNG_UI_ITEM_MSG_WRN_0003 = 3,
            MNG_UI_ITEM_MSG_WRN_0007 = 7,
            MNG_UI_ITEMS_MSG_WRN_0011 = 11,
            MNG_UI_ITEMS_MSG_WRN_0012 = 12,
            MNG_UI_ITEMS_MSG_WRN_0013 = 13,
            MNG_UI_ITEMS_MSG_WRN_0014 = 14,
            MNG_UI_ITEMS_MSG_WRN_0015 = 15,
        }

        /// <summary>MessageIndices values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageIndices
        {
            ARGUMENT_ERROR = 15,
            SAVE_FAILURE__CONTACT_SYSADMIN = 9,
            SCHEMA_COUNT_MISMATCH = 3,
        }

        /// <summary>MessageInventory values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageInventory
        {
            CSTM_COMMON_READ_ERR = 1,
            CSTM_DB_EXEC_ERR = 2,
            CSTM_INPUT_DS_INCOMPLETE = 3,
            CSTM_PROGRESS_TYPE_INVALID = 4,
            CSTM_RULESET_EXIST = 5,
            CSTM_RULESET_NOT_MATCH_PROJ = 6,
            CSTM_RULESET_USEDIN_RULE = 7,
            CSTM_RULESET_USED_IN_RULE = CSTM_RULESET_USEDIN_RULE,
            CSTM_VALIDATE_EXCEPTION = 8,
        }

        /// <summary>MessageLayer values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageLayer
        {
            ServerSideLogic = 1,
        }

        /// <summary>MessageLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageLevel
        {
            Always = 1,
            ERROR = 2,
            Error = ERROR,
            InformationOnly = 3,
            Message = 4,
            Top = 5,
            WarningMessage = 6,
        }

        /// <summary>MessageList values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageList
        {
            DefaultDestination = 1,
            DefaultSource = 2,
        }

        /// <summary>MessageLogLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageLogLevel
        {
            Error = 1,
        }

        /// <summary>MessageManagerStates: the process statuses callers set into Messages.ProcessStatus (ReturnCode numbers).</summary>
        public enum MessageManagerStates
        {
            INVALID_INPUT = (int)ReturnCode.Failure,
            SUCCESS = (int)ReturnCode.Success,
        }

        /// <summary>MessageMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageMode
        {
            Error = 1,
        }

        /// <summary>MessageNos groups the enums below.</summary>
        public static class MessageNos
        {
            /// <summary>Common values as the callers name them; spellings of one name are aliases.</summary>
            public enum Common
            {
                RecordUpdateError = 1,
            }
            /// <summary>TaskProgress values as the callers name them; spellings of one name are aliases.</summary>
            public enum TaskProgress
            {
                OperationFailed = 1,
            }
            /// <summary>WorkBreakdown values as the callers name them; spellings of one name are aliases.</summary>
            public enum WorkBreakdown
            {
                InputDataMandatoryError = 1,
                OperationFailed = 2,
            }
        }

        /// <summary>MessageNumber groups the enums below and the numbers callers read from it directly.</summary>
        public static class MessageNumber
        {
            public const int DOCS_PERM_DENIED = 1;
            public const int ERROR_OCCURRED = 2;
            public const int IndustryNotPresent = 3;
            public const int InputObjectNULL = 4;
            public const int INVALID_PARAMETERS = 5;
            public const int LocationNotPresent = 6;
            public const int MethodFailed = 7;
            public const int NullProperty = 8;
            public const int ORIGINS_PERM_DENIED = 9;
            public const int PropertyNotFound = 10;
            public const int RecordNotFound = 11;
            public const int SpecialisationNotPresent = 12;
            public const int TemplatePropertiesNotFound = 13;
            /// <summary>PersonalFolder values as the callers name them; spellings of one name are aliases.</summary>
            public enum PersonalFolder
            {
                CannotAddFolderToSystemFolder = 1,
                CannotAddRuleToSystemFolder = 2,
                CannotAddRuleToUserFolder = 3,
                CriteriaInvalidOnUserFolder = 4,
                CriteriaRequriedWithCount = 5,
                FolderNameMaxLength = 6,
                FolderNameRequired = 7,
                InvalidCustCriteria = 8,
                InvalidObjectSubType = 9,
                InvalidObjectType = 10,
                InvalidParentFolder = 11,
                InvalidSysCriteria = 12,
                InvalidViewMode = 13,
                ParameterNullException = 14,
                ParentUserFolderNotFound = 15,
                RuleValidationException = 16,
                SpecificCriteriaRequiredOnUserFolder = 17,
                SQLValidateCreatePersonalFolder = 18,
                SQLValidateUserParentFolder = 19,
                TaskInvalitOnDocumentLimit = 20,
                ValidateCreateFolderNameUnique = 21,
                ValidateError = 22,
            }
        }

        /// <summary>MessageObject values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageObject
        {
            PROCESS_ERRORS = 1,
        }

        /// <summary>MessageOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageOperation
        {
            Return = 1,
        }

        /// <summary>MessageOriginatingSource values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageOriginatingSource
        {
            BL = 1,
        }

        /// <summary>MessageOutputChannel values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageOutputChannel
        {
            ClientPopup = 1,
        }

        /// <summary>MessagePriority values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessagePriority
        {
            CRITICAL = 1,
            MustResolve = 2,
        }

        /// <summary>MessageProcess values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageProcess
        {
            Default = 1,
            Technical = 2,
        }

        /// <summary>MessageResource values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageResource
        {
            DATABASE = 1,
        }

        /// <summary>MessageResourceType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageResourceType
        {
            FILE_CONTENT = 1,
        }

        /// <summary>Messages1 values as the callers name them; spellings of one name are aliases.</summary>
        public enum Messages1
        {
            DB_UPDATE_ERROR = 1,
        }

        /// <summary>Messages8 values as the callers name them; spellings of one name are aliases.</summary>
        public enum Messages8
        {
            CONFIG_NOT_FOUND = 1,
        }

        /// <summary>Messages_Task values as the callers name them; spellings of one name are aliases.</summary>
        public enum Messages_Task
        {
            DateCriteriaFailed = 1,
            DateWarning = 2,
            ForecastFinishDate = 3,
            ForecastStartDate = 4,
            GreaterThanRuleConstraintDate = 5,
            GreaterThanTaskConstraintDate = 6,
            InvalidReference = 7,
            LessThanRuleConstraintDate = 8,
            LessThanTaskConstraintDate = 9,
            PlanFinishDate = 10,
            PlanStartDate = 11,
            TaskIdCannotBeNull = 12,
            UnabletoGetRefeerenceDate = 13,
            UnableToGettaskRuleDetails = 14,
            UnableToProcessRuleDateCriteria = 15,
            UpdateRuleRelatedToTask = 16,
        }

        /// <summary>MessagesBank values as the callers name them; spellings of one name are aliases.</summary>
        public static class MessagesBank
        {
            public const int NotificationActioneeTypeIsInvalidMsgId = 1;
            public const int NotificationConfigurationArgsIsNullMsgId = 2;
            public const int NotificationEventTypeIsInvalidMsgId = 3;
            public const int NotificationMoreInfoAreNotUniqueMsgId = 4;
            public const int NotificationObjectDoesnotExistMsgId = 5;
            public const int NotificationObjectIdIsInvalidMsgId = 6;
            public const int NotificationObjectSubTypeIdIsInvalidMsgId = 7;
            public const int NotificationObjectSubTypeIsInvalidMsgId = 8;
            public const int NotificationObjectTypeIsInvalidMsgId = 9;
            public const int NotificationResourceExternalDoesnotExistMsgId = 10;
            public const int NotificationResourceModeIsInvalidMsgId = 11;
            public const int NotificationResourcesAreNotUniqueMsgId = 12;
            public const int NotificationResourceTypeIsInvalidMsgId = 13;
            public const int NotificationResourceUserDoesnotExistMsgId = 14;
            public const int NotificationResourceUserGroupDoesnotExistMsgId = 15;
            public const int NotificationSubObjectDoesnotExistMsgId = 16;
            public const int NotificationTemplateDoesnotExistMsgId = 17;
            public const int NotificationTriggeringTypeIsInvalidMsgId = 18;
            public const int UnableToValidateNotificationConfigurationMsgId = 19;
        }

        /// <summary>MessageSection values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageSection
        {
            BIZLOGIC = 1,
        }

        /// <summary>MessageSeverity values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageSeverity
        {
            CRITICAL = 1,
            ERROR = 2,
            Error = ERROR,
            Reject = 3,
            Warning = 4,
        }

        /// <summary>MessageSeverityType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageSeverityType
        {
            DATA_RELATED_PROBLEM = 1,
        }

        /// <summary>MessagesList values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessagesList
        {
            BIZ_GENERAL_EXCEPTION = 1,
            DM_COMPONENT_DOESNT_EXISTS = 2,
            DM_NCR_GROUP_APPROVER_DOESNT_EXISTS = 3,
            DM_NCR_GROUP_CLOSERS_DUPLICATES_NOT_ALLOWED = 4,
            DM_NCR_GROUP_DOESNT_EXIST = 5,
            DM_NCR_GROUP_NOTIFIER_DUPLICATES_NOT_ALLOWED = 6,
            DM_NCR_GROUP_RESOLVER_DUPLICATES_NOT_ALLOWED = 7,
            DM_NCR_GROUP_USER_CANNOT_BE_BOTH_RESOLVER_AND_CC = 8,
            DM_NCR_GROUP_USERS_DOES_NOT_EXISTS_IN_CC_FOR_CLOSE_NOTIFICATION = 9,
            DM_NCR_GROUP_USERS_DOES_NOT_EXISTS_IN_CC_FOR_REJECT_NOTIFICATION = 10,
            DM_NCR_GROUP_USERS_DOES_NOT_EXISTS_IN_CC_FOR_RESOLVE = 11,
            DM_NCR_GROUP_WITH_SIMILAR_NAME_ALREADY_EXISTS = 12,
            DM_NOT_A_VLAID_CALL = 13,
            DM_ORDER_AREA_DOESNT_EXISTS = 14,
            DM_ORIGIN_DOESNT_EXISTS = 15,
            DM_PARAMETER_NOT_SPECIFIED = 16,
            DM_VENDOR_DOESNT_EXISTS = 17,
        }

        /// <summary>MessageSource values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageSource
        {
            Application = 1,
            BizLogic = 2,
            Client = 3,
        }

        /// <summary>MessageState values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageState
        {
            Client = 1,
        }

        /// <summary>MessageStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageStatus
        {
            Failed = (int)ReturnCode.Failure,
            Failure = (int)ReturnCode.Failure,
            SUCCESS = (int)ReturnCode.Success,
            Success = SUCCESS,
        }

        /// <summary>MessageTo values as the callers name them; spellings of one name are aliases.</summary>
        public enum MessageTo
        {
            User = 1,
        }

        /// <summary>MessageTypes groups the enums below and the numbers callers read from it directly.</summary>
        public static class MessageTypes
        {
            public const int Error = 1;
            public const int MsgRFIDetailsNotProvided = 2;
            public const int MsgRFIGenericMessage = 3;
            public const int MsgRFIIsViewOnly = 4;
            public const int MsgRFINoConversationToSend = 5;
            public const int MsgRFINoEditRights = 6;
            public const int MsgRFIRecipientsNotAvailable = 7;
            public const int MsgRFIRequestNotFound = 8;
            /// <summary>COMMON values as the callers name them; spellings of one name are aliases.</summary>
            public enum COMMON
            {
                BizLogic = 1,
            }
            /// <summary>DMT values as the callers name them; spellings of one name are aliases.</summary>
            public enum DMT
            {
                BizLogic = 1,
            }
            /// <summary>OTM values as the callers name them; spellings of one name are aliases.</summary>
            public enum OTM
            {
                BizLogic = 1,
            }
            /// <summary>Settings values as the callers name them; spellings of one name are aliases.</summary>
            public enum Settings
            {
                BizLogic = 1,
            }
        }

        /// <summary>Messaging values as the callers name them; spellings of one name are aliases.</summary>
        public enum Messaging
        {
        }

        /// <summary>MetaClass values as the callers name them; spellings of one name are aliases.</summary>
        public enum MetaClass
        {
            TENDER_GET_TENDER = 1,
            TENDER_GET_TENDER_ATTACHMENT_BY_ATTACHMENT_ID = 2,
            TENDER_GET_TENDER_BOQ_BY_TENDER_BOQ_ID = 3,
            TENDER_IS_BOQ_ITEM_ASSIGNED_TO_SPECIAL_CONDITION = 4,
            TENDER_UPDATE_TENDER_ATTACHMENT = 5,
            TENDER_UPDATE_TENDER_ATTACHMENT_LAST_DOWNLOADED_ON = 6,
        }

        /// <summary>MetaDataItemDataType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MetaDataItemDataType
        {
            DATETIME = 1,
            NUMBER = 2,
        }

        /// <summary>MetaDataItemLovType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MetaDataItemLovType
        {
            LOV = 1,
        }

        /// <summary>MetaSOAmementsRelations values as the callers name them; spellings of one name are aliases.</summary>
        public enum MetaSOAmementsRelations
        {
            DMS = 2,
        }

        /// <summary>MethodAll values as the callers name them; spellings of one name are aliases.</summary>
        public enum MethodAll
        {
            NoCallingParameter = 1,
            SystemFatalError = 2,
        }

        /// <summary>MethodID values as the callers name them; spellings of one name are aliases.</summary>
        public enum MethodID
        {
            GetAgendaCommentsCountByStatus = 1,
            GetAllMinutesStatus = 30094,
            GetMeetingMomReportedToby = 3,
            GetProcessMeetingValidationCriticalAttendeesCount = 4,
            TriggerMeetingMomMailToEscalationPreference = 5,
            ValdateUserRoleForProcessMeeting = 6,
            ValidateProcessMeetingStatus = 7,
        }

        /// <summary>MethodOrder values as the callers name them; spellings of one name are aliases.</summary>
        public enum MethodOrder
        {
            NoAccessRightForConfidentialOrder_Error = 1,
        }

        /// <summary>MethodType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MethodType
        {
            AUTO_CHECK_LIST_ITEMS = 1,
            CLOSE_CHECKLIST_TRIGGER_STATUS = 2,
            GET_CHECKLIST_TRIGGER_ID = 3,
            GET_NODE_ID = 4,
            INVALID_ID = 5,
            INVALID_NODE_ID = 6,
            REQUEST_NOT_FOUND = 7,
            UPDATE_NEXT_IDENTIFIER = 8,
            ZERO_RECORDS = 9,
        }

        /// <summary>MethodUtilities values as the callers name them; spellings of one name are aliases.</summary>
        public enum MethodUtilities
        {
            WBSCalculateFailed = 1,
        }

        /// <summary>MethodWorkBreakdownStructure values as the callers name them; spellings of one name are aliases.</summary>
        public enum MethodWorkBreakdownStructure
        {
            // 1 and 2 are MethodAll.NoCallingParameter/SystemFatalError, which CWorkBreakdownStructure.CheckResourceBookingAllowed also asks of WBS: these two take numbers of their own.
            AddNewTask = 26,
            AddNewTask1 = 27,
            GetAssignResource = 3,
            GetCInfigureTask = 4,
            GetConfigWbsByWbsId = 5,
            GetIsWBSMProgressByTaskID = 6,
            GetOrderInfoByWbsTaskId = 7,
            GetProgressValueType = 8,
            GetResourceAssignRestrict = 9,
            GetRoleActualDurationDetails = 10,
            GetRoleActualDurationList = 11,
            GetStartLatestTimelogByTaskID = 12,
            GetTaskNameSelectionForUnionByFlag = 13,
            GetTaskNameSelectionForUnionForChineseByFlag = 14,
            GetWBSActFinishSchStartMinToNowDetails = 15,
            GetWBSActFinishSchStartMinToNowDetails_WithIgnoreNext = 30095,
            GetWBSActirallyAvgTimeMinToNowDetails_WithIgnoreNext = 17,
            GetWBSAvgProgressByTaskID = 18,
            GetWBSAvgProgressByTaskIDBaseOnManhour = 19,
            GetWBSCompletedDetails = 30096,
            GetWBSLevelDetail_WBSNotExisted_Error = 21,
            GetWBSProgressDetailIsCompleted = 22,
            GetWBSProgressDetailIsCompleted_WithIgnoreNext = 23,
            GetWBSProgressValueIsValidDetails = 24,
            GetWBSProgressValueIsValidDetails_WithIgnoreNext = 25,
        }

        /// <summary>MetricPrimaryTable values as the callers name them; spellings of one name are aliases.</summary>
        public enum MetricPrimaryTable
        {
            MASTER = 1,
        }

        /// <summary>Milestone values as the callers name them; spellings of one name are aliases.</summary>
        public enum Milestone
        {
            ValidateActivityId = 1,
            ValidateOtherActivityId = 2,
        }

        /// <summary>MIMEType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MIMEType
        {
            TextHTML = 1,
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>Minute groups the enums below.</summary>
        public static class Minute
        {
            /// <summary>Statuses values as the callers name them; spellings of one name are aliases.</summary>
            public enum Statuses
            {
                CANCELLED = 6,
                CLOSED = 2,
            }
        }
    }

    public partial class CEnumerator
    {

        /// <summary>MinuteMeeting values as the callers name them; spellings of one name are aliases.</summary>
        public enum MinuteMeeting
        {
            mnDeleteMinute = 4,
            mnRejectMinutes422 = 2,
            mnReopenMinutes422 = 3,
        }

        /// <summary>MinutesOfMeeting groups the enums below.</summary>
        public static class MinutesOfMeeting
        {
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                Not_executed = 1,
            }
        }

        /// <summary>MinutesProc values as the callers name them; spellings of one name are aliases.</summary>
        public enum MinutesProc
        {
            GetAttendeeStatus = 1,
            GetMinutesIsPercent100 = 2,
            ValidateExistingMinuteByID = 3,
        }

        /// <summary>MinutesStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum MinutesStatus
        {
            Active = 1,
            Cancelled = (int)Minute.Statuses.CANCELLED,
            Completed = (int)MinuteStatus.WaitingForApproval,
            Deleted = 7,
            Pending = (int)MinuteStatus.SCHEDULED,
        }

        /// <summary>MinutesStatusUpdateHistory values as the callers name them; spellings of one name are aliases.</summary>
        public enum MinutesStatusUpdateHistory
        {
            Hold = 3,
        }

        /// <summary>MinuteStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum MinuteStatus
        {
            APPROVED = 1,
            RESOLVED = 2,
            SCHEDULED = 0,
            WaitingForApproval = 4,
            WaitingForReOpening = 5,
        }

        /// <summary>MinuteValidate values as the callers name them; spellings of one name are aliases.</summary>
        public enum MinuteValidate
        {
            mnGeneric = 1,
        }

        /// <summary>Misc values as the callers name them; spellings of one name are aliases.</summary>
        public enum Misc
        {
            GetUserEMailAddress = 1,
        }

        /// <summary>MiscellaneousMaster values as the callers name them; spellings of one name are aliases.</summary>
        public enum MiscellaneousMaster
        {
            BizLogicException = 1,
            CustomPropertyNotFound = 2,
            DataNotFound = 3,
            DROP_DOWN_USER_LIST = 4,
            GetProjectListByLoginName = 5,
            SHEETSIZE_STANDARDS = 6,
            USER_AUTH_DETAILS = 7,
            USER_COST_LIST = 8,
            USER_GROUPLIST = 9,
            USER_LIST_COUNT = 10,
            USER_LIST_WITH_PROPERTIES = 11,
            USER_ORIGIN_LIST = 12,
            USER_PLANTLIST = 13,
            USER_ROLE = 14,
        }

        /// <summary>MiscTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum MiscTypes
        {
            MailTemplateWithDetails = 4,
        }

        /// <summary>Modes groups the enums below.</summary>
        public static class Modes
        {
            /// <summary>Genealogy values as the callers name them; spellings of one name are aliases.</summary>
            public enum Genealogy
            {
                AllWithSameName = 1,
                ExtendedAllInGenealogy = 2,
                ExtendedAllWithSameName = 3,
                ExtendedWithChildren = 4,
                ExtendedWithChildrenAllWithSameName = 5,
                Individual = 6,
                None = 0,
            }
        }

        /// <summary>ModificationMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum ModificationMode
        {
            AddRecord = 1,
            DeleteRecord = 2,
            EditRecord = 3,
        }

        /// <summary>MODL_VENDORCERT values as the callers name them; spellings of one name are aliases.</summary>
        public enum MODL_VENDORCERT
        {
            MSG_INVALID_PARAMETER = 1,
            MSG_VENDORCERT_CERTIFICATION_MANAGE_SYSTEM_ERROR = 2,
        }

        /// <summary>MODL_VENDORMANAGEMENT values as the callers name them; spellings of one name are aliases.</summary>
        public enum MODL_VENDORMANAGEMENT
        {
            GET_PREQUAL_READABLE_COLUMN = 1,
            GET_VENDOR_PREQUAL_DETAIL = 2,
            MSG_INVALID_VENDOR_PREQUAL = 3,
            MSG_SUBMISSION_DATE_PASSED = 4,
            MSG_VENDORMANAGEMENT_VALIDATE_SYSTEM_ERROR = 5,
            MSG_VENDORREG_INVALID_PWD_TOKEN = 6,
            PURGE_VENDOR_PREQUAL_PROPERTY = 7,
            PURGE_VENDOR_PREQUAL_PROPERTY_LOV = 8,
            SET_PREQUAL_STATUS_FILE = 9,
        }

        /// <summary>ModSettingMessageCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ModSettingMessageCodes
        {
            COUNTER_NOT_AVAILABLE = 1,
            EXCEPTION = 2,
            FAILED_TO_GET_NEXT_COUNTER = 3,
            INVALID_IDENTIFIER_GENERATED = 4,
            INVALID_NATIVE_SERVER_ID = 5,
        }

        /// <summary>ModSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum ModSQLs
        {
            GET_CHILD_ACT_DATES = 1,
            GET_CHILD_FORECAST_DATES = 2,
            GET_CHILD_PLAN_DATES = 3,
            PREV_GET_TASK_DATES = 4,
        }

        /// <summary>MODULE values as the callers name them; spellings of one name are aliases.</summary>
        public enum MODULE
        {
            COP = 1,
            // ValidateMinutesAttachment's document and action item, as CreateMinute (CMeeting.CreateMinute, document 0) and meeting deliverables (CMeeting.ValidateCreateMeeting, 0 DOC, 1 TASK) number them.
            DOCUMENT = 0,
            MINUTES = 3,
            NONE = 1,
        }

        /// <summary>Module values as the callers name them; spellings of one name are aliases.</summary>
        public enum Module
        {
            Project = 1,
            Tender = 2,
        }

        /// <summary>Module_Config values as the callers name them; spellings of one name are aliases.</summary>
        public enum Module_Config
        {
            LIVE_CRITERIA_CHARID_LIST_FOR_REMOVE_COLUMNS = 1,
        }

        /// <summary>Module_Cost groups the enums below.</summary>
        public static class Module_Cost
        {
            /// <summary>Commitment groups the enums below.</summary>
            public static class Commitment
            {
                /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
                public enum Operations
                {
                    iDELEGATE = 1,
                }
                /// <summary>Sub_Operations values as the callers name them; spellings of one name are aliases.</summary>
                public enum Sub_Operations
                {
                    iDELEGATE_EMAIL = 1,
                    iSIGNATORY_EMAIL = 2,
                }
            }
        }

        /// <summary>Module_DocMgr values as the callers name them; spellings of one name are aliases.</summary>
        public enum Module_DocMgr
        {
            DM_DOCUMENT_ORIGIN_FUNCTIONALITY_IN_LATEST_PF_VIEWS = 1,
            DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY = 2,
            DOC_WORKSPACE_DOCUMENT_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS = 3,
            GET_PROJ_SEC_RESTRICTED_DOC_LIST = 4,
            GET_RESTRICTED_DOC_LIST = 5,
            PROJ_SEC_DOC_FILTER = 6,
            PROJ_SEC_DOC_FILTER_INDEPENDENT_DOCUMENTS = 7,
            TRANSMITTAL_LIST_WITH_PROJ_SECURITY = 8,
            TRANSMITTAL_LIST_WITH_PROJ_SECURITY_INDEPENDENT_DOCUMENTS = 9,
            WBS_TASK_LIST_WITH_PROJ_SECURITY = 10,
        }

        /// <summary>Module_Identifier values as the callers name them; spellings of one name are aliases.</summary>
        public enum Module_Identifier
        {
            DOCUMENT = 1,
        }

        /// <summary>Module_Info values as the callers name them; spellings of one name are aliases.</summary>
        public enum Module_Info
        {
            PROJECT_SECURITY_WITH_INDEPENDENT_DOCUMENTS_CHECKING_DETAILS = 1,
        }

        /// <summary>Module_PersonalFolder values as the callers name them; spellings of one name are aliases.</summary>
        public enum Module_PersonalFolder
        {
            CUSTOM_PF_COUNT_PERFORMANCE_MODIFIED_SQL = 1,
            CUSTOM_PF_ID_NAMES_FROM_CUSTUM_PERSONAL_FOLDERS_BY_IDS = 2,
            ERR_FAIL_RETRIVE_ORIGIN_SETTING = 3,
            GET_ALL_CUSTOM_PF_COUNT_NEW_BY_IDS = 4,
            PF_ITEM_HISTORY_FILTER = 5,
            PF_VIEW_DOCS_BY_ORIGIN = 6,
            PF_VIEW_DOCS_BY_ROUTING = 7,
            PF_VIEW_DOCS_BY_SUBTYPE = 8,
            PF_VIEW_DOCS_BY_WORKSPACE = 9,
            PF_VIEW_DOCS_LATEST = 10,
            PF_VIEW_DOCS_RECENT = 11,
            PF_VIEW_DOCUMENT = 12,
            PF_VIEW_DOC_WORKSPACE = 13,
            PF_VIEW_EFORM = 14,
            PF_VIEW_MEETING = 15,
            PF_VIEW_MY_TASKS = 16,
            PF_VIEW_MY_WBS_TASKS = 17,
            PF_VIEW_RECYCLE_BIN = 18,
            PF_VIEW_RISKS = 19,
            PF_VIEW_SENT_DOCS = 20,
            PF_VIEW_SHORTCUTS = 21,
            PF_VIEW_SHORTCUTS_BY_CRITERIA = 22,
            PF_VIEW_TODAYS_DOCS = 23,
            PF_VIEW_TRANSMITTALS = 24,
            PF_VIEW_TRANSMITTALS_PENDING = 25,
            PF_VIEW_TRANSMITTALS_SENT = 26,
            PF_VIEW_WBS_TASKS = 27,
            PF_WBS_MILESTONE_FILTER = 28,
        }

        /// <summary>Module_Wbs values as the callers name them; spellings of one name are aliases.</summary>
        public enum Module_Wbs
        {
            WBS_LEVEL_DISPLAY_INDENTED = 1,
            WBS_LEVEL_DISPLAY_NUMBERED = 2,
        }

        /// <summary>ModuleArea values as the callers name them; spellings of one name are aliases.</summary>
        public enum ModuleArea
        {
            BizLogic = 1,
            RiskManagement = 2,
        }

        /// <summary>ModuleEmbeddedTemplate values as the callers name them; spellings of one name are aliases.</summary>
        public enum ModuleEmbeddedTemplate
        {
            Default = 1,
        }

        /// <summary>ModuleErrorCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ModuleErrorCodes
        {
            ADD_INVALID_APR_REQ_CODE = 1,
            ADD_INVALID_DUP_APR_REQ_CODE = 2,
            INPUT_EMPTY_ERR = 3,
            PROCERRUNPROCESSDS = 4,
            VALIDATION_APR_REQ_CODE = 5,
            VALIDATION_GEN_ERR = 6,
        }

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int ModuleIsInUse = 12;

        /// <summary>ModuleKeys groups the enums below.</summary>
        public static class ModuleKeys
        {
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                GetVersionReadFormatIDByVersionIDs = 30097,
                GetVersionReadIncomingEmailAccountInfoByVersionIDs = 30098,
                GetVersionReadOutgoingEmailAccountInfoBySenderIDs = 3,
            }
            /// <summary>ValidationMessage values as the callers name them; spellings of one name are aliases.</summary>
            public enum ValidationMessage
            {
                SystemError = 9,
            }
        }

        /// <summary>ModuleOperations values as the callers name them; spellings of one name are aliases.</summary>
        public static class ModuleOperations
        {
            public const int DOCUMENT = 1;
            public const int RISK_ACTION_CLOSED = 2;

            /// <summary>VendorManagement operations (OPERATION_ID of a vendor mail).</summary>
            public enum VendorManagement
            {
                Templates = 1,
            }
        }

        /// <summary>ModuleSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum ModuleSQLs
        {
            ORDER_GET_EXIST = 101,
            ORDER_GET_USAGE = 102,
            PART_GET_DATA_LEN = 103,
        }

        /// <summary>ModuleSubOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum ModuleSubOperations
        {
            DOCUMENT_CREATED = 1,
            DOCUMENT_DEPRECATED = 2,
            DOCUMENT_PUBLISHED = 3,
            DOCUMENT_REVISED = 4,
            DOCUMENT_UPDATED = 5,
        }

        /// <summary>ModuleType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ModuleType
        {
            Blot = 1,
        }

        /// <summary>ModuleWiseDefaults values as the callers name them; spellings of one name are aliases.</summary>
        public enum ModuleWiseDefaults
        {
            ENABLED = 1,
        }

        /// <summary>Monitor values as the callers name them; spellings of one name are aliases.</summary>
        public enum Monitor
        {
            GetWrenchAppServerDetailsById = 1,
        }

        /// <summary>Month values as the callers name them; spellings of one name are aliases.</summary>
        public enum Month
        {
            CUSTOM_MONTH = 1,
        }

        /// <summary>MSG values as the callers name them; spellings of one name are aliases.</summary>
        public enum MSG
        {
            SYSTEM_ERR_OCCURRED__ERR_MSG_0 = 1,
        }

        /// <summary>Level of a message placed at the start of the controls (the first level).</summary>
        public const int MSG_CONTROL_START = 1;

        /// <summary>MsgAction values as the callers name them; spellings of one name are aliases.</summary>
        public enum MsgAction
        {
            mnMeetingSaveAccess = 5,
            mnRejectMinutes422 = 2,
            mnReopenMinutes422 = 3,
        }

        /// <summary>MsgBizRules values as the callers name them; spellings of one name are aliases.</summary>
        public enum MsgBizRules
        {
            INVALID_CON_ID = 1,
            ORDER_ID_NOT_FOUND = 2,
            PART_ORDERS_INVALID = 3,
            PART_UOM_IS_IN_USE = 4,
            SYSTEM_EXCEPTION = 5,
        }

        /// <summary>MsgCategory values as the callers name them; spellings of one name are aliases.</summary>
        public enum MsgCategory
        {
            SYSTEM = 1,
        }

        /// <summary>MsgCodeCategoryType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MsgCodeCategoryType
        {
            General = 1,
        }

        /// <summary>MsgComponent values as the callers name them; spellings of one name are aliases.</summary>
        public enum MsgComponent
        {
            ERROR_IN_DELETE = 1,
        }

        /// <summary>MsgId values as the callers name them; spellings of one name are aliases.</summary>
        public enum MsgId
        {
            BOOKING_CODE_NOT_EXISTS = 20,
            DATA_INVALID = 2,
            Error_ExecutingSQL = 3,
            INPUT_INVALID = 4,
            INTERNAL_ERROR = 5,
            M_CERT_PLAN_FINISH_DATE_NOT_FOUND = 6,
            M_PAYMENT_TERM_DISTRIBUTION_INVALID_PARAM_FAIL = 7,
            M_PRIMARY_PAYMENT_TERM_MISSING_FAIL = 8,
            NO_ORDER_FOUND = 9,
            PROJECT_ACITVITY_LINK_DELINK_VALIDATION = 10,
            PROJECT_ACTIVITY_LINK_NOT_DUPLICATE = 11,
            PROJECT_ACTIVITY_NOT_EXISTS = 30,
            PROJECT_RESOURCE_TYPE_EXIST_DELINK = 29,
            PROJECT_RESOURCE_TYPE_LINK_INCORRECT = 28,
            PROJECT_RESOURCE_TYPE_LINK_NOT_DUPLICATE = 15,
            PROJECT_ROLE_BY_ID_NOT_EXISTS = 16,
            PROJECT_ROLE_LINK_DELINK_VALIDATION = 17,
            PROJECT_ROLE_LINK_NOT_DUPLICATE = 18,
        }

        /// <summary>MsgLabel values as the callers name them; spellings of one name are aliases.</summary>
        public enum MsgLabel
        {
            Create = 1,
            ManagingTask = 2,
            TAG_ORGE_010401_001 = 3,
            TAG_ORGE_010401_002 = 4,
            TAG_ORGE_010401_050 = 5,
            TAG_ORGE_010401_221 = 6,
            TAG_ORGE_010401_297 = 7,
            TAG_ORGE_010401_342 = 8,
            TAG_ORGE_010401_381 = 9,
            TAG_ORGE_060201_026 = 10,
        }

        /// <summary>MsgMeeting values as the callers name them; spellings of one name are aliases.</summary>
        public enum MsgMeeting
        {
            mnErrorInvalid = 1,
        }

        /// <summary>MsgMinute_Process values as the callers name them; spellings of one name are aliases.</summary>
        public enum MsgMinute_Process
        {
            MinuteDeleted = 1,
        }

        /// <summary>MsgMinutes values as the callers name them; spellings of one name are aliases.</summary>
        public enum MsgMinutes
        {
            GenericErrorOccurred = 1,
            InvalidInput = 2,
            MeetingNotExist = 3,
            MinuteDeclined = 4,
            MinutesAlreadyCompleted = 5,
            MinutesCannotBeDeleted = 6,
            MinutesNotActive = 7,
            MinutesNotExist = 8,
            PercentageMustBe100 = 9,
            UserAccessDenied = 10,
            UserNotRegisteredInMeeting = 11,
            UserNotRegisteredInMinutes = 12,
        }

        /// <summary>MsgSeverity values as the callers name them; spellings of one name are aliases.</summary>
        public enum MsgSeverity
        {
            EXCEP = 1,
            srError = 2,
        }

        /// <summary>MsgState values as the callers name them; spellings of one name are aliases.</summary>
        public enum MsgState
        {
            Information = 1,
        }

        /// <summary>MsgType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MsgType
        {
            DET = 1,
            Message = 2,
        }

        /// <summary>MsgTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum MsgTypes
        {
            GenericError = 1,
            ParameterDoesNotExist = 2,
        }

        /// <summary>MSTMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum MSTMessages
        {
            MST_M019_NO_RECORDS_FOUND = 1,
            MST_M079_DOCUMENT_DOESNOT_EXISTS = 2,
        }

        /// <summary>MstrWorkfloMgrMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum MstrWorkfloMgrMessages
        {
            DUPLICATE_RECORDS = 1,
            INVALID_DIST_LIST_ID = 2,
            INVALID_GENOKEY = 3,
            INVALID_TRANS_TYPE = 4,
            INVALID_USER_GROUP_CODE = 5,
            INVALID_USER_LIST_ID = 6,
        }

        /// <summary>MstrWorkfloMgrSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum MstrWorkfloMgrSQLs
        {
            CheckDistListGroups = 1,
            CheckDistListUsers = 2,
        }

        /// <summary>MULTI_FACTOR_AUTH_OTP_SOURCE values as the callers name them; spellings of one name are aliases.</summary>
        public enum MULTI_FACTOR_AUTH_OTP_SOURCE
        {
            // CMaster.ValidateUpdateUser reads the column as 0 for the e-mail OTP check and 2 for the mobile one.
            Email = 0,
            Mobile = 2,
        }

        /// <summary>MyTasksQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum MyTasksQueries
        {
            CheckUserStatus = 1,
            GetPersonalFolderDetails = 2,
        }
    }
}
