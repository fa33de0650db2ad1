using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Transmittal groups the enums below and the numbers callers read from it directly.</summary>
        public static class Transmittal
        {
            public const int Inward = 1;
            public const int Outward = 2;
            public const int Plan = 3;
            // Not 4: TRANSMITTAL #4 is the transmittal header that the class's other files read (#4@CTransmittal).
            public const int QUERY_GET_ALLOW_DOC_WITH_DUPLICATE_REV_NO = 18;
            public const int QUERY_GET_DATES_FOR_TRANSMITTAL = 5;
            public const int QUERY_GET_DUPLICATE_REV_NO_TRANSMITTAL_REPORTWISE = 6;
            public const int QUERY_GET_EDRTRANSMITTAL_DOC_LIST = 7;
            public const int QUERY_GET_EDRTRANSMITTAL_REVISED_DOC_LIST = 8;
            public const int QUERY_GET_LAST_ROUTING = 9;
            public const int QUERY_GET_ORDER_TRANSMITTAL_TYPES = 10;
            public const int QUERY_GET_TRANSMITTAL = 11;
            public const int QUERY_GET_TRANSMITTAL_DOC_LIST = 12;
            public const int QUERY_GET_TRANSMITTAL_RESPONSE_LIST = 13;
            public const int QUERY_GET_TRANSMITTAL_SPECTER_COUNT_GEN = 14;
            public const int QUERY_GET_TRANSMITTAL_TASK_DOC_COUNT = 15;
            public const int QUERY_TRANSMITTAL_LATEST_TEMPLATE_ATTACHED_AT_RELEASE = 16;
            public const int RETURN_ROUTE = 17;
            /// <summary>Categories values as the callers name them; spellings of one name are aliases.</summary>
            public enum Categories
            {
                Manual = 1,
                Structured = 2,
            }
            /// <summary>Category values as the callers name them; spellings of one name are aliases.</summary>
            public enum Category
            {
                CCNOTIFICATION_TYPE = 10,
                CIR_ECR_TYPE = 2,
                CONTRACTOR = 3,
                Correspondence = 4,
                CR = 5,
                DISTRIBUTION = 6,
                Distribution = DISTRIBUTION,
                ECNOTICE_TYPE = 7,
                ENGINEERING_CHANGE_NOTICE_TYPE = 8,
                Query = 9,
                // TRANS_CATEGORY 1: the release check of documents against the transmittal's lifecycle status (CTransmittal.ValidateRelease)
                // is the attach check CTransmittal.ValidateTransmittalDocs makes for category 1.
                RELEASE = 1,
                REQUEST = 11,
            }
            /// <summary>DistributionOption values as the callers name them; spellings of one name are aliases.</summary>
            public enum DistributionOption
            {
                ActualFile = 1,
                All = 2,
                Associate = 3,
                Attachment = 4,
                AttachmentTransmittal = 5,
                CopyDocExt = 6,
                CopyLEReference = 7,
                CopyPersonLE = 8,
                CopyPersonReference = 9,
                CopyReference = 10,
                DataCopy = 11,
                IDocCopy = 12,
                InternalRevMigration = 13,
                Main = 14,
                Markup = 15,
                Model = 16,
                Native = 17,
                NotDefined = 18,
                PDF = 19,
                ReferenceCopy = 20,
                ReportVersion = 21,
                THCopy = 22,
                TradePackage = 23,
                Transmittal_Attachment = 24,
                Transmittal_Report = 25,
                Vendor = 26,
                VersionCopy = 27,
                VersionMigration = 28,
            }
            /// <summary>DocStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocStatus
            {
                // The document statuses 1 and 3 that CTransmittal.ValidateTransmittalDocs lets a lifecycle status of type 1 or 3 take.
                CHECKED_IN = 1,
                UNDER_REVIEW = 3,
            }
            /// <summary>ErrorList values as the callers name them; spellings of one name are aliases.</summary>
            public enum ErrorList
            {
                TransmittalAlreadyDeleted = 1,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                OPERATION_LOG = 2,
                OPERATION_ID = OPERATION_LOG,
                ORIGIN = 3,
                QUEUE_ID = TRANSMITTAL_QUEUE,
                QueueId = QUEUE_ID,
                TransLogId = TRANSMITTAL_DOCUMENT_DETACH_LOG,
                TRANSMITTAL = 6,
                TRANSMITTAL_DISTRIBUTION_FILES = 7,
                TRANSMITTAL_DISTRIBUTION_OPTION_FILES_ID = TRANSMITTAL_DISTRIBUTION_FILES,
                TRANSMITTAL_DOCUMENT_DETACH_LOG = 9,
                TRANSMITTAL_DST_OPTION_FILES = TRANSMITTAL_DISTRIBUTION_FILES,
                TRANSMITTAL_QUEUE = 11,
                TRANS_ORIGIN_ID = ORIGIN,
            }
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                NotificationTransmittal = 1,
            }
            /// <summary>Message values as the callers name them; spellings of one name are aliases.</summary>
            public enum Message
            {
                AppError = 1,
                DsNull = 2,
                DsStructureError = 3,
                TransmittalNotFound = 4,
            }
            /// <summary>ModSql values as the callers name them; spellings of one name are aliases.</summary>
            public enum ModSql
            {
                UpdateXchangeStatus = 1,
            }
            /// <summary>ObjectStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectStatus
            {
                Active = 1,
                ActiveUser = 2,
                AdminUser = 3,
                Closed = 4,
                NotSent = 5,
                SentNonEditable = 6,
                UnderApproval = 7,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                Acknowledge = 1,
                Acknowledge_Attachment_Manage = 2,
                ADDDOCS = 3,
                ATTACH = 4,
                Create = 5,
                Create_Legacy_Transmittal = 6,
                Forward = 7,
                NONE = 0,
                Release = 8,
                Remove = 9,
                TRANSMITTAL_DOCUMENT = 10,
                Update = 11,
            }
            /// <summary>Origin values as the callers name them; spellings of one name are aliases.</summary>
            public enum Origin
            {
                EXTERNAL = 1,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                TRANSMITTAL_ACKNOWLEDGEMENT_ATTACHMENT = 1,
                TRANSMITTAL_ATTACHMENTS_DETAILS = 2,
                TRANSMITTAL_DISTRIBUTION_OPTION = 3,
                TRANSMITTAL_DISTRIBUTION_OPTION_FILES = 4,
                TRANSMITTAL_DOC_DETAILS = 5,
                TRANSMITTAL_REPORTS_DETAILS = 6,
                TRANSMITTAL_SUMMARY = 7,
                TRANSMITTAL_UPLOADED_FILES = 8,
                TRANSMITTAL_USR_DETAILS = 9,
            }
            /// <summary>QueueType values as the callers name them; spellings of one name are aliases.</summary>
            public enum QueueType
            {
                Distribution = 1,
                DistributionWithoutSendCC = 2,
                MultipleDoers = 3,
            }
            /// <summary>Recipients values as the callers name them; spellings of one name are aliases. TRANS_TO_CC_DL_DET.TO_CC_DL as
            /// the transmittal search reads it (CSearch.MakeFilterConditionLov: 0 a To recipient, 1 a CC one; WrenchXchange reads 0 as a user too).</summary>
            public enum Recipients
            {
                CC = 1,
                To = 0,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                Acknowledge = 1,
                CREATE_CHECKOUT = 2,
                NOMINAL = 3,
                ProcessTransmittal = 4,
                REFERENCE_DOCUMENTS = 5,
                RELEASE = 6,
                RELEASE_PUBLIC = 7,
                Re_Submit = 8,
                SetTransmittalRevisionForOldDocuments = 9,
                StaleTransmittalAdmin = 10,
                TransmittalAdmin = 11,
                TRANSMITTED_DOCUMENTS = 12,
                TRANSMITT_OPERATIONS = 13,
            }
            /// <summary>ShareoutMaster values as the callers name them; spellings of one name are aliases.</summary>
            public enum ShareoutMaster
            {
            }
            /// <summary>Specter values as the callers name them; spellings of one name are aliases.</summary>
            public enum Specter
            {
                ACCEPTED = 1,
            }
            /// <summary>Sql values as the callers name them; spellings of one name are aliases.</summary>
            public enum Sql
            {
                AcknowledgeTransmittal = 1,
                DeleteTransAckAttachment = 2,
                GetTransmittalDetails = 3,
            }
            /// <summary>SQLQuery values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLQuery
            {
                GetAssociatedDocsOfTransmittals = 1,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                // TRANS_STATUS 2: the acknowledged transmittal the customer workspace update asks for (CTransmittal.UpdateCustomerWorkSpace's literal).
                ACKNOWLEDGED = 2,
                CLOSED = 3,
                Distribute = RELEASED,
                RELEASED = 1,
                Released = RELEASED,
                Withdraw = 5,
            }
            /// <summary>Table values as the callers name them; spellings of one name are aliases.</summary>
            public enum Table
            {
                INPUT_TRANS_DOC_DETAILS = 1,
            }
            /// <summary>Tasks values as the callers name them; spellings of one name are aliases.</summary>
            public enum Tasks
            {
                DUP_TRANS_UPDATE = 1,
                GET_TRANS_UPDATE = 2,
            }
            /// <summary>ToCCDistributionList values as the callers name them; spellings of one name are aliases.</summary>
            public enum ToCCDistributionList
            {
                TRANSMITTALTROUTING = 1,
            }
            /// <summary>TransCategoryTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum TransCategoryTypes
            {
                REFERENCE_TRANSMITTAL = 1,
            }
            /// <summary>TransmitTable values as the callers name them; spellings of one name are aliases.</summary>
            public enum TransmitTable
            {
                TRANS_QUEUE = 1,
            }
            /// <summary>TransmittalCategory values as the callers name them; spellings of one name are aliases.</summary>
            public enum TransmittalCategory
            {
                Customer = 1,
                D2N_CHECK_IN = 2,
                ROTW_WITHDRAWN_RELEASED = 3,
            }
            /// <summary>TransmittalMessageIDs values as the callers name them; spellings of one name are aliases.</summary>
            public enum TransmittalMessageIDs
            {
                GET_TRANSMITTAL_DATA = 1,
                ZENDAVO_PROGRAM_EXCEPTION = 2,
                ZENDAVO_SQL_GET_FILES_COUNT_REMOVE = 3,
                ZENDAVO_SQL_GET_TRANSMITTALS_DISTRIBUTION_OPTION_FILE_DETAILS = 4,
                ZENDAVO_SQL_GET_TRANSMITTALS_FILE_COUNT = 5,
                ZENDAVO_SQL_GET_TRANSMITTALS_MAIL_DETAILS = 6,
                ZENDAVO_SQL_GET_TRANSMITTALS_USER_COUNT = 7,
                ZENDAVO_TRANSMITTAL_AUTHORING_CONTROL_INVALID = 8,
                ZENDAVO_TRANSMITTAL_DISTRIBUTION_OPTION_ADD = 9,
                ZENDAVO_TRANSMITTAL_DISTRIBUTION_OPTION_FILES_ADD = 10,
                ZENDAVO_TRANSMITTAL_DOES_WRITE_FAIL = 11,
                ZENDAVO_TRANSMITTAL_ID_NOEXIST = 12,
                ZENDAVO_TRANSMITTAL_INVALID_DATA = 13,
                ZENDAVO_TRANSMITTAL_INVALID_DOCTYPE = 14,
                ZENDAVO_TRANSMITTAL_INVALID_DOCTYPE_REMOVE = 15,
                ZENDAVO_TRANSMITTAL_LCS_CODE_OF_CCN_STATUS = 16,
                ZENDAVO_TRANSMITTAL_LCS_CODE_OF_EXIST = 17,
                ZENDAVO_TRANSMITTAL_LCS_CODE_OF_PRODUCTION_STATUS = 18,
                ZENDAVO_TRANSMITTAL_LCS_CODE_OF_TRANSMITTAL_TYPE = 19,
                ZENDAVO_TRANSMITTAL_WRITE_FAIL_CATEGORY = 20,
                ZENDAVO_TRANSMITTAL_WRITE_FAIL_DISTRIBUTIONLIST_INVALID = 21,
                ZENDAVO_TRANSMITTAL_WRITE_FAIL_DISTRIBUTION_OPTIONS_COUNT = 22,
                ZENDAVO_TRANSMITTAL_WRITE_FAIL_DUPLICATE = 23,
                ZENDAVO_TRANSMITTAL_WRITE_FAIL_FILES = 24,
                ZENDAVO_TRANSMITTAL_WRITE_FAIL_INVALID = 25,
                ZENDAVO_TRANSMITTAL_WRITE_FAIL_LCS_CODE = 26,
                ZENDAVO_TRANSMITTAL_WRITE_FAIL_PRIMARY = 27,
                ZENDAVO_TRANSMITTAL_WRITE_FAIL_PUBLISHER = 28,
                ZENDAVO_TRANSMITTAL_WRITE_FAIL_TRAN_DATE_LESS = 29,
                ZENDAVO_TRANSMITTAL_WRITE_FAIL_TRANS_TYPE = 30,
                ZENDAVO_TRANSMITTAL_WRITE_FAIL_TYPE_CODE = 31,
                ZENDAVO_TRANSMITTAL_WRITE_FAIL_WORKFLOW_TYPE = 32,
            }
            /// <summary>TransmittalOriginAccess values as the callers name them; spellings of one name are aliases.</summary>
            public enum TransmittalOriginAccess
            {
                ORIGINATOR = 1,
            }
            /// <summary>TransmittalProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum TransmittalProperties
            {
                ACKNOWLEDGEMENT_ATTACHMENT = 1,
                ALL = 2,
                ALL_CUSTPROPS = 3,
                ATTACHMENT_DETAILS = 4,
                Attachments = ATTACHMENT_DETAILS,
                CopyDocument = DISTRIBUTION_OPTION,
                DISTRIBUTION_OPTION = 7,
                DOC_DETAILS = 8,
                ExternalLinks = 9,
                MainData = TRANSMITTAL_SUMMARY,
                Receivers = USER_INFO,
                REPORT_DETAILS = 12,
                Sender = 13,
                TRANSMITTAL_SUMMARY = 14,
                UPLOADED_FILES = 15,
                USER_INFO = 16,
            }
            /// <summary>TransmittalStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum TransmittalStatus
            {
                Acknowledged = Status.ACKNOWLEDGED,
            }
            /// <summary>TransmittalVersion values as the callers name them; spellings of one name are aliases.</summary>
            public enum TransmittalVersion
            {
                Latest = 0,
                Revised = 1,
                Legacy = 2,
            }
            /// <summary>Type values as the callers name them; spellings of one name are aliases.</summary>
            public enum Type
            {
                Submit = 1,
            }
            /// <summary>TransStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum TransStatus
            {
                eReceived = 1,
                eProcessed = 2,
            }
            /// <summary>Allocation (TYPE of a transmittal user) values as the callers name them; spellings of one name are aliases.</summary>
            public enum Allocation
            {
                Lead = 1,
                Reviewer = 2,
            }
            /// <summary>TRANSMITTAL_SQL (SQL bank numbers of BIZLOGIC_TRANSMITTAL) values as the callers name them; spellings of one name are aliases.</summary>
            public enum TRANSMITTAL_SQL
            {
                GET_TRACKING_EXT_AGENCY_TRN_AVAILABILITY = 1,
                GET_TRANSMITTAL_EXT_AGENCY_TRN_AVAILABILITY = 2,
                GET_TRACKING_EXT_AGENCY_TRN_REQUIREMENT = 3,
                GET_TRANSMITTAL_EXT_AGENCY_TRN_REQUIREMENT = 4,
                GET_TRANSMITTAL_STATUS_AVAILABILITY_IN_STAGE = 5,
            }
        }
    }
}
