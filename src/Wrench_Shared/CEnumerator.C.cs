using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>CabinetManager groups the enums below.</summary>
        public static class CabinetManager
        {
            /// <summary>ImageFormat values as the callers name them; spellings of one name are aliases.</summary>
            public enum ImageFormat
            {
            }
        }

        /// <summary>CadDispatch groups the enums below.</summary>
        public static class CadDispatch
        {
            /// <summary>ErrorCode values as the callers name them; spellings of one name are aliases.</summary>
            public enum ErrorCode
            {
                COMPLETED = 2,
            }
        }

        /// <summary>Calendar groups the enums below.</summary>
        public static class Calendar
        {
            /// <summary>The days of a week as WEEK_CALENDAR numbers them (WEEK_ID 1 to 7) and names them (WEEK_NAME, the member's name);
            /// WEEK_STARTS_ON is one of them.</summary>
            public enum Weekdays
            {
                SUNDAY = 1,
                MONDAY = 2,
                TUESDAY = 3,
                WEDNESDAY = 4,
                THURSDAY = 5,
                FRIDAY = 6,
                SATURDAY = 7,
            }
            /// <summary>A calendar's WEEK_TYPE: 0 as CreateCalendarMaster writes it unless defined weeks are asked, or the defined or
            /// divided weeks the timesheets read (CEnumerator.WeekType).</summary>
            public enum WeekType
            {
                Standard = 0,
                DefinedWeeks = (int)CEnumerator.WeekType.DefinedWeeks,
                DividedWeek = (int)CEnumerator.WeekType.DividedWeek,
            }
            /// <summary>Status of a calendar day (DAY_STATUS): 1 a working day, 0 a holiday, as the timesheet, actuals and task
            /// checks read it and UpdateCalendarMaster writes a holiday (YesNo.No).</summary>
            public enum Status
            {
                WORKING = 1,
                HOLIDAY = 0,
            }
        }

        /// <summary>CallLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum CallLevel
        {
            Low = 1,
        }

        /// <summary>CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE values as the callers name them; spellings of one name are aliases.</summary>
        public enum CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE
        {
            // CMaster.ValidateUpdateUser reads the same column as 0 where the user may not override the OTP source.
            ReadOnly = 0,
        }

        /// <summary>CaseGeneric groups the enums below.</summary>
        public static class CaseGeneric
        {
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                GetHighestSortId = 1,
            }
        }

        /// <summary>CaseXchangeAppName values as the callers name them; spellings of one name are aliases.</summary>
        public enum CaseXchangeAppName
        {
            CMAPIAppName = 1,
        }

        /// <summary>CashFlowEditCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum CashFlowEditCodes
        {
            Exception = 1,
            FlowGraphConversionError = 2,
        }

        /// <summary>CashFlowEditSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum CashFlowEditSQL
        {
            GetVOWDFlowGraphData = 1,
        }

        /// <summary>Catalog groups the enums below.</summary>
        public static class Catalog
        {
            /// <summary>CatalogSQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum CatalogSQL
            {
                GetLOVValuesfromIds = 1,
            }
        }

        /// <summary>Category values as the callers name them; spellings of one name are aliases.</summary>
        public enum Category
        {
            /// <summary>DraftTender's request for tender: the tender category 1, as UpdateTenderSettings (CONTRACT_TENDER rights) and ValidatePublishTender read it.</summary>
            RFT = 1,
            /// <summary>DraftTender's expression of interest (TenderPreMeetingCreator): category 2, whose settings UpdateTenderSettings guards as a site visit.</summary>
            REOI = 2,
        }

        /// <summary>CategoryType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CategoryType
        {
            Document = 1,
            FileManager = 2,
        }

        /// <summary>CAttribute values as the callers name them; spellings of one name are aliases.</summary>
        public enum CAttribute
        {
        }

        /// <summary>CBizParam values as the callers name them; spellings of one name are aliases.</summary>
        public static class CBizParam
        {
            public const string LOGIN_ID = "LOGIN_ID";
            public const string NEW_MAIL_SERVER_UID = "NEW_MAIL_SERVER_UID";
        }

        /// <summary>CCHECKLIST queries of the checklist SQL bank, as the callers name them.</summary>
        public enum CCHECKLIST
        {
            REMOVE_CHECKLIST_RULE_DETAILS = 1,
            REMOVE_CHECKLIST_RULE_DETAILS_PERSON = 2,
            REMOVE_CHECKLIST_RULE = 3,
        }

        /// <summary>CCostMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum CCostMessage
        {
            CannotEditGRN = 1,
            DataBaseIssue = 2,
            InputMissingFileCorruption = 3,
            InvalidReferenceDate = 4,
            InvoiceReferenceAlreadyExists = 5,
            PaymentStatusNotExist = 6,
            PaymentTrmNotExist = 7,
            RecordCorruption = 8,
            Exception = 9,
            PreConditionFailure = 10,
        }

        /// <summary>CCostSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum CCostSQL
        {
            GetCommitmentIDFromCommitmentInvoiceID = 1,
            GetRowfromCommitmentInvoice = 2,
        }

        /// <summary>CCustomPropertiesMsgNum values as the callers name them; spellings of one name are aliases.</summary>
        public enum CCustomPropertiesMsgNum
        {
            EMPTY_INPUT_PARAMETERS_PASSED = 1,
            ERROR_IN_VALIDATE_MANAGE_CHARACTERISTICS = 2,
            INVALID_INPUT_DATA = 3,
            INVALID_INPUT_PARAMETERS_PASSED = 4,
        }

        /// <summary>CCustomPropertiesSQLNum values as the callers name them; spellings of one name are aliases.</summary>
        public enum CCustomPropertiesSQLNum
        {
            CCUSTOMPROPERTIES_CHARCLASS_ID_NAME = 1,
            CHARCLASS_CHARACTERISTICS_DATA = 2,
        }

        /// <summary>CCustomPropertySettingsSQLNum values as the callers name them; spellings of one name are aliases.</summary>
        public enum CCustomPropertySettingsSQLNum
        {
            CUSTOMCHARCLASSUSEDIN_OBJECTS = 1,
            CUSTOMCHARCLASSUSEDIN_OBJECTSNAMES = 2,
        }

        /// <summary>CDGeneric values as the callers name them; spellings of one name are aliases.</summary>
        public enum CDGeneric
        {
            ACCESS_ERROR = 9,
        }

        /// <summary>CDocumentMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum CDocumentMessage
        {
            DataAlreadyExists = 1,
            FileNoRecord = 2,
            NoRecord = 3,
            NullReferenceDescription = 4,
        }

        /// <summary>CertificateOfPayment groups the enums below.</summary>
        public static class CertificateOfPayment
        {
            /// <summary>COPQueries values as the callers name them; spellings of one name are aliases.</summary>
            public enum COPQueries
            {
                GetOperationLog = 1,
            }
            /// <summary>COPStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum COPStatus
            {
                Draft = 1,
                Rejected = 2,
            }
            /// <summary>Error values as the callers name them; spellings of one name are aliases.</summary>
            public enum Error
            {
                COPCERTIFICATIONAMOUNT = 1,
                COPReject = 2,
                ExecuteSQL = 3,
                GetDetails = 4,
                REJECTION_REMARKS_REQUIRED = 5,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                CertificateOfPaymentMaster = COP_NEXT_ID,
                COP_BANK_INSTRUMENT_DTL = COP_NEXT_BANK_INSTRUMENT_DTL_ID,
                COP_ITEM = COP_NEXT_ITEM_ID,
                COP_NEXT_BANK_INSTRUMENT_DTL_ID = 4,
                COP_NEXT_ID = 5,
                COP_NEXT_ITEM_ID = 6,
                COP_NEXT_OPERATION_LOG_ID = 7,
                COP_NEXT_OTHER_PAYMENT_ITEM_ID = 8,
                COP_OTHER_PAYMENT_ITEM = COP_NEXT_OTHER_PAYMENT_ITEM_ID,
            }
            /// <summary>Mail values as the callers name them; spellings of one name are aliases.</summary>
            public enum Mail
            {
                Approve = 1,
                Certify = 2,
                Reject = 3,
                Submit = 4,
            }
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                NotifyAnotherRoleToMakePayment = 1,
                NotifyAnotherRoleToMakePaymentPlusAdhoc = 2,
                NotifyPaymentCompletion = 3,
                ProcessFailure = 4,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                CURRENCY_ID_IS_MANDATORY = 1,
                DUPLICATE_REF_NO = 2,
                INVALID_COMMITMENT_ID = 3,
                INVALID_COP_CERTIFIED_DATE = 4,
                INVALID_CURRENCY_ID = 5,
                INVALID_INPUT = 6,
                INVALID_OPERATION_ON_COMPLETED_ORDER = 7,
                INVALID_ORDER_ID = 8,
                REF_NO_GENERATION_FAILED = 9,
                TECHNICAL_ERROR = 10,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                Approve = 1,
                Certify = 2,
                Delete = 3,
                Reject = 4,
                // SubmitCOP sets it as copDetails.OPERATION_ID, which ValidateManageCOP reads as OperationType.Submit.
                Submit = (int)OperationType.Submit,
            }
            /// <summary>RowBasedSQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum RowBasedSQL
            {
                UpdateCOPHeader = 30001,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                Approve = 1,
                Certify = 2,
                Comment = 3,
                CopApprover = 4,
                Edit = 5,
                ManageCertificateOfPayment = 6,
                Reject = 7,
                Revision = 8,
                Sign = 9,
                Submit = 10,
                View = 11,
                ViewContract = View,
                Write = 13,
                WriteAccess = Write,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                GetCOPDetails = 1,
            }
            /// <summary>SQLQuery values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLQuery
            {
                COPUpdate = 1,
                GetCOPDetails = 2,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases. A certificate's status
            /// (COP_HDR.COP_STATUS) is set and read under CertificateOfPayment.COPStatus, CertificateOfPaymentStatus, this enum
            /// and COPStatus, so they share one numbering: 1 draft (pending submission), 2 rejected, 3 returned, 4 submitted,
            /// 5 approved, 6 certified.</summary>
            public enum Status
            {
                Approved = 5,
                Rejected = 2,
                Returned = 3,
                Submitted = 4,
            }
        }

        /// <summary>CertificateOfPaymentMsgCd values as the callers name them; spellings of one name are aliases.</summary>
        public enum CertificateOfPaymentMsgCd
        {
            CERTCOP_ERR_INVALID_QUERY = 1,
            CERTCOP_ERR_NATIVE_SERVER_ID_NOT_VALID = 2,
            CERTCOP_ERR_NEWLY_GENERATED_RESOURCE_ID_INVALID = 3,
            CERTCOP_ERR_NO_ROW_RETURN = 4,
        }

        /// <summary>CertificateOfPaymentSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum CertificateOfPaymentSQL
        {
            CERTCOP_GET_NEXT_IDENTIFIER = 1,
        }

        /// <summary>CertificateOfPaymentStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum CertificateOfPaymentStatus
        {
            PendingSubmission = 1,
            Rejected = 2,
            // SubmitCOP sets it, ApproveCOP/RejectCOP/CertifyCOP read it as CertificateOfPayment.Status.Submitted.
            Submitted = 4,
        }

        /// <summary>CertificationBreakdownStructure groups the enums below.</summary>
        public static class CertificationBreakdownStructure
        {
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                NONE = 0,
            }
        }

        /// <summary>CFunction values as the callers name them; spellings of one name are aliases.</summary>
        public enum CFunction
        {
        }

        /// <summary>ChangeLogTranType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ChangeLogTranType
        {
            Add = 1,
            Delete = 2,
            Edit = 3,
        }

        /// <summary>ChangeManagement groups the enums below and the numbers callers read from it directly.</summary>
        public static class ChangeManagement
        {
            public const int CHANGE_CR_FETCH_INVALID_ATT_DTLS = 16;
            public const int GET_CR_DETAILS_FOR_VALIDATIONS = 48;
            public const int CHANGE_NOT_OWN_CR_ATTACHMNTS = 18;
            public const int CHANGE_CR_FETCH_INVALID_CMT_DTLS = 19;
            public const int CHANGE_NOT_OWN_CR_COMMNTS = 20;
            public const int CHANGE_CR_NOT_CREATE_REMARKS = 21;
            public const int CHANGE_INVALID_CR_DTLS = 22;
            public const int CHANGE_CR_USER_NOT_ACTIVESTEP = 23;
            public const int CHANGE_CUSTOM_PROPERTIES = 24;
            public const int GEN_INVALID_FIELD_MSG = 25;
            public const int CHANGE_GEN_ERROR = 26;
            public const int CHANGE_CR_NOT_IN_DRFTORREJCT = 27;
            public const int CHANGE_USER_IS_NOT_CR_OWNER = 28;
            public const int CHANGE_CR_CHECK_PROJECT = 29;
            public const int CR_PROJECT_ALREADY_EXISTS = 30;
            public const int AIRCRAFT_MNDTR_CR = 31;
            public const int CHANGE_NOT_REMOVE_CR_OBJECTS = 32;
            public const int CHANGE_CR_FETCH_INVALID_OBJ_DTLS = 33;
            public const int CHANGE_NOT_OWN_CR_OBJECTS = 34;
            public const int CHANGE_CR_ADD_OBJECT_ALREADY = 35;
            public const int CHANGE_INVALID_CP_OBJ = 36;
            public const int CHANGE_INVALID_PRJ_OBJ = 37;
            public const int CHANGE_INVALID_NEW_DOC_REVNO = 38;
            public const int CHANGE_CR_REQ_DTLS_NOT_FOUND = 39;
            public const int AIRCRAFT_CR_NOT_OWNST_REQ_OBJ = 40;
            public const int CHANGE_CR_REQST_NOT_DELETE_SUBMT_OR_REJCTD = 41;
            public const int CHANGE_CR_CAUSECODE_NOTMANDATORY = 42;
            public const int CHANGE_CR_REQST_NOT_UPDATE_SUBMT_OR_REJCTD = 43;
            public const int CHG_MGMT_CR_ATT_USER_NOT_ACTVE_STEP = 44;
            public const int DeleteCrAttachment = 1;
            public const int DeleteCRComments = 2;
            public const int DeleteCRObjComments = 3;
            public const int DeleteCrObject = 4;
            public const int DeleteCRRequest = 5;
            public const int DeleteRequestAttach = 6;
            public const int DeleteRequestAttachment = 7;
            public const int DeleteRequestAttachments = 8;
            public const int DeleteRequestComments = 9;
            public const int DeleteResources = 10;
            public const int GetCR = 11;
            public const int UpdateChangeRequest = 12;
            public const int UpdateChangeRequestObject = 13;
            public const int UpdateComment = 14;
            public const int UpdateCRRequest = 15;
            public const int DeleteCRObjResource = 16;
            /// <summary>CHANGE_MANAGEMENT_STORED_PROC values as the callers name them; spellings of one name are aliases.</summary>
            public enum CHANGE_MANAGEMENT_STORED_PROC
            {
                CR_GET_CR_REF_DOCS_TEMPLATES = 1,
                CR_GET_CR_REQ_OBJ = 2,
                CR_GET_CR_REQ_TASKS = 3,
                CR_GET_CR_REQUEST_OBJECTS = 4,
                CR_UPDATE_CR_REQ_OBJ_STATUS = 5,
                CR_UPDATE_CR_REQUISITION_STATUS = 6,
            }
            /// <summary>CommentType values as the callers name them; spellings of one name are aliases.</summary>
            public enum CommentType
            {
                REJECTED = 1,
            }
            /// <summary>CR_SQLS values as the callers name them; spellings of one name are aliases.</summary>
            public enum CR_SQLS
            {
                GET_REQUEST_UNITS = 1,
                SEL_CRVALIDATE = 2,
                SEL_CRVALIDATE1 = 3,
            }
            /// <summary>ENU_CHG_MNG groups the enums below.</summary>
            public static class ENU_CHG_MNG
            {
                /// <summary>MSGS_ERROR_ID values as the callers name them; spellings of one name are aliases.</summary>
                public enum MSGS_ERROR_ID
                {
                    ALREADY_REJECTED = 1,
                    APPROVAL_NOT_STARTED = 2,
                    CANNOT_PROCEED_DUE_EXTERNAL_FILE = 3,
                    COMPLETED_OR_CLOSED = 4,
                    CR_NOT_IN_PROCESS = 5,
                    INACTIVE_DOCUMENT = 6,
                    INACTIVE_PART = 7,
                    INVALID_ARGUMENT_INPUT = 8,
                    INVALID_CR = 9,
                    INVALID_PARTMASTER = 10,
                    INVALID_REQUESTLIST = 11,
                    NOT_AUTHORIZED = 12,
                    UNKNOWN_ERROR = 13,
                }
            }
            /// <summary>ObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectType
            {
                DOCUMENT = 1,
            }
            /// <summary>RequestUpload values as the callers name them; spellings of one name are aliases. The two updates are
            /// CHANGEMANAGEMENT queries of their own: CR_SQLS, read in the same file, takes 1 to 3.</summary>
            public enum RequestUpload
            {
                REJECTED = 1,
                UPDATE_REJECTREQUEST = 60,
                UPDATE_RUPROCESSREJECT = 61,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                MANAGE = 1,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                REJECTED = 1,
            }
            /// <summary>WrenchObjects values as the callers name them; spellings of one name are aliases.</summary>
            public enum WrenchObjects
            {
                GET_CRPARTMASTER = 1,
            }
        }

        /// <summary>ChangeNote groups the enums below.</summary>
        public static class ChangeNote
        {
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                AddApproversNextAhead = 1,
                AddApproversParallel = 2,
                AddApproversSerial = 3,
                AddNotes = 4,
                AddRelateds = 5,
                AssignResources = 6,
                CNWorkflow = 7,
                DeleteResources = 8,
                Edit_CN_Only_If_Responsible_Person_And_CN_Status_Suspended_Or_CN_Rejected = 9,
                End = 10,
                FLUSH_WORKFLOW = 11,
                NOMINAL = 12,
                None = 0,
                ReassignResources = 16,
                Redirect = 13,
                REVISE = 14,
                View_CN_Only_If_Sender_Or_CN_Approved_Or_CN_Compiled = 15,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                Active = 1,
                ActiveUser = 2,
                Approval_Process_Closed_for_Issuing = 3,
                Cancelled = 4,
                Closed = 5,
                CN_AUTHORISE = 6,
                CN_CANCELLED = 7,
                CN_CHANGED = 8,
                CN_NOT_AUTHORISE = 9,
                Completed = 10,
                INITIATED = 11,
                InProgress = 12,
                Pending = 13,
                Proposed = 14,
                Submitted = 15,
            }
        }

        /// <summary>ChangeOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum ChangeOperation
        {
            Add = 1,
            Edit = 2,
        }

        /// <summary>ChangeProposal groups the enums below.</summary>
        public static class ChangeProposal
        {
            /// <summary>Comment values as the callers name them; spellings of one name are aliases.</summary>
            public enum Comment
            {
                GENERAL = 1,
            }
            /// <summary>CreateCRMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum CreateCRMode
            {
                FASTTRACK_CR = 1,
            }
            /// <summary>CrObjectStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum CrObjectStatus
            {
                NEW = 1,
            }
            /// <summary>CrRequestStatus values as the callers name them; spellings of one name are aliases. A new request
            /// (CreateCR) is not yet accepted: the Open request ApproveCR waits for.</summary>
            public enum CrRequestStatus
            {
                NEW = (int)CPLMEnumerator.CR.Request_Status.Open,
            }
            /// <summary>CRStatus values as the callers name them; spellings of one name are aliases. A new change request
            /// (CreateCR) is not yet submitted: AcceptRequest reads status 0 as not submitted, SubmitCR writes 1.</summary>
            public enum CRStatus
            {
                NEW = 0,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                CHANGE_PROPOSAL = 1,
                CHANGE_REQUEST = 2,
                CHANGE_REQUEST_COMMENT = 3,
                CHANGE_REQUEST_OBJECT = 4,
                COMMENT = CHANGE_REQUEST_COMMENT,
                CommentCode = CHANGE_REQUEST_COMMENT,
                CrCommentId = CHANGE_REQUEST_COMMENT,
                CR_ID = CHANGE_PROPOSAL,
                CrObjectID = CHANGE_REQUEST_OBJECT,
                CR_OBJ_ID = CHANGE_REQUEST_OBJECT,
                CrRequestID = CHANGE_REQUEST,
                REQUEST_ID = CHANGE_REQUEST,
            }
            /// <summary>MailSubOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperation
            {
                CHANGE_REQUEST_APPROVER_USER_MAIL = 1,
                CHANGE_REQUEST_REPORTING_USER_MAIL = 2,
                CHANGE_REQUEST_REVIEWER_USER_MAIL = 3,
                CHANGE_REQUEST_SPOC_USER_MAIL = 4,
            }
            /// <summary>ObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectType
            {
                PARTMASTER = 1,
                TRAINING = 2,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                EDITCR = 1,
                Update = 2,
            }
            /// <summary>Request values as the callers name them; spellings of one name are aliases. Requested is the open request
            /// (RejectCR: "still in the Requested state. Even one open request fails validation").</summary>
            public enum Request
            {
                Requested = (int)CPLMEnumerator.CR.Request_Status.Open,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                AddApproversNextAhead = 1,
                AddApproversParallel = 2,
                AddApproversSerial = 3,
                AddNotes = 4,
                AddRelateds = 5,
                AssignResources = 6,
                Change = 7,
                CRCreation = Create,
                Create = 9,
                CRWorkflow = 10,
                DeleteResources = 11,
                Edit = 12,
                Edit_CR_Only_If_Responsible_Person_And_CR_Status_Suspended_Or_CR_Rejected = 13,
                Editing = 14,
                End = 15,
                FLUSH_WORKFLOW = 16,
                Modify = 17,
                NOMINAL = 18,
                None = 0,
                PAND = 19,
                Pand_DOR = 20,
                ReassignResources = 21,
                Redirect = 22,
                Update = 23,
                View_CR_Only_If_Sender_Or_CR_Approved_Or_CR_Compiled = 24,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                Active = 1,
                // ValidateSend sends a change request at ActiveUser: the Active 1 SubmitCR writes just before it runs it into its starting stage (2 is FlushCRWorkflow's backlog).
                ActiveUser = Active,
                Approval_Process_Closed = 3,
                APPROVED = 4,
                Cancelled = 5,
                Closed = 6,
                // ApproveCR completes the change request (its run, its objects), writing Cr_Status.APPROVED: the Completed CloseCR closes and RejectCR refuses.
                Completed = APPROVED,
                CRProposed = 8,
                // The status CreateCR writes for a new change request (CRStatus.NEW), which ValidateSubmitCR reads as ECR.CRStatus.Draft.
                DRAFT = CRStatus.NEW,
                // ValidateRejectCR's drafted change request: the new one CreateCR writes.
                Drafted = DRAFT,
                Established = 11,
                InProcess = 12,
                // The Active change request SubmitCR writes just before it starts the run, which ValidateAssign takes only New or InProgress.
                InProgress = Active,
                New = 14,
                OPEN = 15,
                Pending = 16,
                Proposed = 17,
                REJECTED = 18,
                Rejected = REJECTED,
                Submitted = 19,
                TO_BE_SUBMITTED = 20,
                WITHDRAWN = 21,
            }
        }

        /// <summary>ChangeRequest groups the enums below.</summary>
        public static class ChangeRequest
        {
            /// <summary>ChangeProposals groups the enums below.</summary>
            public static class ChangeProposals
            {
                /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
                public enum Status
                {
                    Approved = 1,
                }
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases. CR_MST.STATUS as the change
            /// request code writes it: Active is the 1 SubmitCR writes as it starts the workflow (FlushCRWorkflow flushes an
            /// Active request), Rejected and Closed are the statuses RejectCR and CloseCR write; Accepted is none of them.</summary>
            public enum Status
            {
                Accepted = 8,
                Active = 1,
                Applied = 3,
                Closed = CEnumerator.ChangeProposal.Status.Closed,
                Obsoleted = 5,
                Rejected = CEnumerator.ChangeProposal.Status.Rejected,
                UnderEditing = 7,
            }
        }

        /// <summary>ChangeRequestProperties values as the callers name them; spellings of one name are aliases.</summary>
        public enum ChangeRequestProperties
        {
            HEADER = 1,
            ITEM_DETAIL = 2,
        }

        /// <summary>ChangeRequestStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum ChangeRequestStatus
        {
            REJECTED = (int)CEnumerator.ChangeProposal.Status.Rejected,
        }

        /// <summary>CheckList groups the enums below.</summary>
        public static class CheckList
        {
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                ACTIVE_CHECKLIST_RECORDS = 1,
                CHECK_DTL_LIST_ITEM = 2,
                CHECKLIST_RECORDS = 3,
                CHECKLIST_RULE_RECORDS = 4,
                CHECK_TRIGGERED = 5,
                CHK_CUR_USER_TRIGGER = 6,
                DELETE_CHL_TRIGGER_DTL = 7,
                DELETE_CHL_TRIGGER_HDR = 8,
                DELETE_CHL_TRIGGER_REMINDER = 9,
                GET_CHECKLIST_ITEM_DOCUMENT = 10,
                GET_DIS_NON_CHECK_LST_ITEM = 11,
                GET_MNUAL_LIST_ITEM = 12,
                GET_TRIGGER_USER = 13,
                WF_ITEMS_CREATE_ON_IDOC = 14,
                WF_ITEMS_CREATE_ON_WBS = 15,
            }
        }

        /// <summary>Checklist groups the enums below and the numbers callers read from it directly.</summary>
        public static class Checklist
        {
            public const int Edit = 1;
            /// <summary>Columns of CHECKLIST_ASSIGNMENT_HDR (each member's name is the column name).</summary>
            public enum checklistAssign
            {
                CHECKLIST_ASSIGNMENT_HDR = 0,
                CHECKLIST_ASSIGN_ID = 1,
                CHECKLIST_ID = 2,
                OBJECT_ID = 3,
                OBJECT_TYPE = 4,
                INHERITED_OBJECT_ID = 5,
                INHERITED_OBJECT_TYPE = 6,
                ASSIGN_TYPE = 7,
                RECURRING_TYPE = 8,
                ASSIGNED_ON = 9,
                IS_ACTIVE = 10,
            }
            /// <summary>AssignType values as the callers name them; spellings of one name are aliases.</summary>
            public enum AssignType
            {
                Direct = 1,
                Inherited = 2,
            }
            /// <summary>Checklist_Assign values as the callers name them; spellings of one name are aliases.</summary>
            public enum Checklist_Assign
            {
                CHECKLIST_ASSIGN = 1,
                GET = 2,
                GET_VALIDATE = 3,
                UPDATE_CHECKLIST_NOTIFY_USER = 4,
                UPDATE_USER_CHECKLIST = 5,
                UPDATE_USER_CHECKLIST_NOTIFY_STATUS = 6,
                UPDATE_USER_CHECKLIST_STATUS = 7,
            }
            /// <summary>ChecklistAutoAssignmentSQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum ChecklistAutoAssignmentSQLs
            {
                CHECKLIST_AUTO_ASGN_LIB_DUMMY_COLUMN_COMPUTED_VIEW = 1,
                CHECKLIST_AUTO_ASGN_LIB_DUMMY_COLUMN_VIEW = 2,
                CHECKLIST_AUTO_ASGN_LIB_IDOC = 3,
                CHECKLIST_AUTO_ASGN_LIB_IDOC_ON_RULE = 4,
                CHECKLIST_AUTO_ASGN_LIB_TASK = 5,
                CHECKLIST_AUTO_ASGN_LIB_TASK_ON_RULE = 6,
                CHECKLIST_AUTO_ASSGN_LIB_TASK_MOD_CHK_LST_ID = 7,
                CHK_LST_AUTO_ASGN = 8,
                CHK_LST_AUTO_ASGN_LIB = 9,
                DELETE_CHECKLIST_C_TYPE_TRACK = 10,
                DELETE_CHECKLIST_D_TYPE_TRACK = 11,
                GET_DUMMY_COLUMN = 12,
                MARK_CHECKLIST_AS_DELETE = 13,
                MODIFY_ASSIGN_RECORD = 14,
            }
            /// <summary>ChecklistTransactionHeader values as the callers name them; spellings of one name are aliases.</summary>
            public enum ChecklistTransactionHeader
            {
            }
            /// <summary>ChecklistTransactionType values as the callers name them; spellings of one name are aliases. The manual assignment's
            /// OPERATION_ID: its validator reads it under these names, ManageManualChecklistAssignment runs it as Operations.Delete and Save.</summary>
            public enum ChecklistTransactionType
            {
                REMOVE = (int)CEnumerator.Operations.Delete,
                SET = (int)CEnumerator.Operations.Save,
            }
            /// <summary>CheckPoint_Category values as the callers name them; spellings of one name are aliases.</summary>
            public enum CheckPoint_Category
            {
                GENERIC = 1,
            }
            /// <summary>CMessage values as the callers name them; spellings of one name are aliases.</summary>
            public enum CMessage
            {
                GeneralException = 1,
                ParameterRag = 2,
                UnableToFetchDB = 3,
            }
            /// <summary>CMObjTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum CMObjTypes
            {
                TaskBase = 1,
                UserBase = 2,
            }
            /// <summary>EffectiveStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum EffectiveStatus
            {
                // A new trigger header is open: CHECKLIST_STATUS 1 is closed (CChecklist.GetTriggeredCheckLists's first-commit literal, CheckListStatus.Closed).
                PENDING = 0,
            }
            /// <summary>Errors values as the callers name them; spellings of one name are aliases.</summary>
            public enum Errors
            {
                // CHECKLIST 2 refuses a missing request and 1 wraps an exception's text, as the first commit's CChecklist callers read them.
                CHECKLIST_OBJECT_REQUIRE_INFORMATION = 2,
                ERROR_WHILE_UPDATING_CHECKLIST = 1,
                UNABLE_TO_GET_CHECKLIST_ITEM = 3,
            }
            /// <summary>HeaderObjTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum HeaderObjTypes
            {
                // ProcessCheckList hands ManageAutoChecklistAssignment a document as 0 (CDocument.AddDocument/.Checkin) and a task as 1 (CWorkBreakdownStructure.PasteTask).
                IDOC = 0,
                TASK = 1,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                CHECKLIST_ASSIGN = 1,
                ChecklistAssignment = CHECKLIST_ASSIGN,
                CHECKLIST_ASSIGN_ID = CHECKLIST_ASSIGN,
                CHECKLIST_ID = 3,
                CHECKLIST_ITEM_ID = CHECKLIST_ITEMS,
                CHECKLIST_ITEMS = 5,
                CHECKLIST_OPERATION_LOG = 6,
                ChecklistOperationLog = CHECKLIST_OPERATION_LOG,
                Checklist_Rule_Detail_ID = RULE_DETAILS,
                CHECKLIST_RULE_FILTER = RULE_DETAIL_FILTERS,
                check_list_tigger = CHECKLIST_TRIGGER,
                CHECKLIST_TRIGGER = 10,
                CHECKLIST_TRIGGER_ATTACHMENTS = 11,
                PS_TS_CHECKLIST_TRIGGER_HDR = CHECKLIST_TRIGGER,
                RULE_DETAIL_FILTERS = 13,
                RULE_DETAIL_ID = RULE_DETAILS,
                RULE_DETAILS = 15,
                RULE_ID = RULES,
                RULES = 17,
                TRIGGER_ATTACHMENTS_ID = CHECKLIST_TRIGGER_ATTACHMENTS,
            }
            /// <summary>ItemType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ItemType
            {
                Child = 0,
                OP_Item = 1,
                Parent = 2,
            }
            /// <summary>Message values as the callers name them; spellings of one name are aliases.</summary>
            public enum Message
            {
                // ChecklistManager messages of ValidateUpdateChecklist: 1, 2 and 3 are its literals for an exception, a missing
                // request and an unknown item, so these take numbers apart from them.
                CantChangeParentLevel = 6,
                InvalidParent = 7,
                IsRedundentChild = 8,
                IsRedundentParent = 4,
                OP = 5,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                CHECKLIST_ITEM_DETAILS_NOT_FOUND = 1,
                CHECKLIST_ITEM_NOT_FOUND = 2,
                ERR_CHKLST_ASGN_AUTO = 3,
                ERR_GET_CHKLST_ASSGN_HEADER = 4,
                GENERIC_ERROR_MESSAGE = 5,
                INVALID_PARAMETERS = 6,
                INVALID_RULE_ID = 7,
                OBJECT_NOT_SET = 8,
                RULE_NOT_FOUND = 9,
                RULE_TYPE_INVALID = 10,
            }
            /// <summary>Object_Type values as the callers name them; spellings of one name are aliases.</summary>
            public enum Object_Type
            {
                // The OBJECT_TYPE of a checklist assignment: its validator (CChecklist.ValidateManageManualCheckpointAssignment) reads 1 as a project task, as
                // CMObjectType.Task is; a data record takes a number of its own, apart from the document (0) and the user (2).
                DATARECORD = 3,
                TASK = 1,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                addCheckpointAttachment = 1,
                APPROVE = 2,
                CHECKLIST_GET_AUTO_CLOSE = 3,
                CREATE = 4,
                Create = CREATE,
                CreateChecklist = 5,
                Delete = 6,
                EditChecklist = 7,
                GET_CHECKLIST_DETAIL = 8,
                GET_DETAIL = 9,
                NOTIFICATION = 10,
                REASSIGN_CHECKLIST = 11,
                REMOVE = 12,
                RemoveChecklist = 13,
                // RemoveChecklistTriggerAttachment takes the attachments its one caller, UpdateTriggeredChecklist, hands it as replaced.
                removeCheckpointAttachment = (int)CEnumerator.AttachmentOperation.Replaced,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                ChecklistAssignD = 1,
                ChecklistAssignUpdate = 2,
                ChecklistTriggerDtlD = 3,
                ChecklistTriggerHdrD = 4,
                FetchChecklistAssignment = 5,
                FetchTaskHierarchy = 6,
                FetchUserHierarchy = 7,
                InheritChecklistAssignUpdate = 8,
                ManualChklstItemTsk = 9,
                ManualChklstTsk = 10,
            }
            /// <summary>SPNames values as the callers name them; spellings of one name are aliases.</summary>
            public enum SPNames
            {
                GET_TRIGGER_ATTACHMNT = 1,
                REMOVE_CHECKLIST_TRIGGER_ATTACHMENTS = 2,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                ChecklistItemMaxLevel = 1,
                ChecklistItemMaxSlNo = 2,
                DELETE_CHECKLIST_RULE_FILTER = 3,
                GET_ASSIGNED_CHECKLIST = 4,
                GetChecklistItemDetails = 5,
                GetChecklistItemUserGroups = 6,
                GET_CHECKLIST_RULE_BY_RULE_ID = 7,
                RemoveChecklistConstraintItems = 8,
                RemoveChecklistItem = 9,
                RemoveChecklistItemGroups = 10,
                RemoveChecklistItemLinks = 11,
                RemoveItemSlNos = 12,
                UpdateChecklistHeaders = 13,
                UpdateChecklistItemDetails = 14,
                UpdateSlNos = 15,
            }
            /// <summary>SQLNames values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLNames
            {
                GetCheckListCriteria = 1,
                GetCheckListCriteriaLOV = 2,
                GetChecklistValidationMessage = 3,
                GetCheckValidationStageCriteria = 4,
                UpdateTriggeredChecklistHeader = 5,
                UpdateTriggeredChecklistItems = 6,
                ValidateCheckList = 7,
            }
            /// <summary>Stp_IDs values as the callers name them; spellings of one name are aliases.</summary>
            public enum Stp_IDs
            {
                GET_CHECKLIST_ASSGN_DETAILS = 1,
                GET_GENERIC_CHECKLIST_ASSIGNMENT = 2,
                GET_OBJECTID_FOR_PARTNER = 3,
                GET_OBJECTID_FOR_PLAYER = 4,
                REMOVE_CHECKLIST_ASSIGNMENT_CHILD_ITEMS = 5,
                REMOVE_CHECKLIST_ASSIGNMENT_ITEMS = 6,
                UPDATE_CHECKLIST_ASSIGNMENT_DTL = 7,
                UPDATE_GENERIC_CHECKLIST_ASSIGNMENT_DTL = 8,
            }
            /// <summary>TableNames values as the callers name them; spellings of one name are aliases.</summary>
            public enum TableNames
            {
                CHECKLIST_TRIGGER_ATTACHMENTS = 1,
            }
            /// <summary>ObjectType (OBJECT_TYPE of a checklist rule) values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectType
            {
                Contract = 1,
                ScaleMaster = 2,
            }
            /// <summary>RuleType (RULE_TYPE of a checklist rule) values as the callers name them; spellings of one name are aliases.</summary>
            public enum RuleType
            {
                ValidationRule = 1,
                SortingRule = 2,
                LineItem = 3,
            }
            /// <summary>Checklist functions, the object ids CheckSecurity is asked about.</summary>
            public static class ChecklistFunctions
            {
                public const int REMOVE_CHECKLIST = 2;
                public const int ADD_USER_GROUP_LINK = 3;
            }
        }

        /// <summary>Checklist_Selection_Set values as the callers name them; spellings of one name are aliases.</summary>
        public enum Checklist_Selection_Set
        {
            ADDRESS_BOOK = 1,
        }

        /// <summary>Checklist_Type values as the callers name them; spellings of one name are aliases.</summary>
        public enum Checklist_Type
        {
            // CWorkflow.ProcessUpdateRoutingDetails hands ProcessCheckList a document run's object as DOCUMENTS and any other as PROCESSES: the types 0 and 1 of HeaderObjTypes.
            DOCUMENTS = 0,
            PROCESSES = 1,
        }

        /// <summary>ChecklistExecutionStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum ChecklistExecutionStatus
        {
            // Not yet executed is no status, 0: CHECKLIST_STATUS 1 is closed (CChecklist.GetTriggeredCheckLists's first-commit literal, CheckListStatus.Closed).
            ChecklistNotExecuted = 0,
        }

        /// <summary>ChecklistItemSource values as the callers name them; spellings of one name are aliases.</summary>
        public enum ChecklistItemSource
        {
            Workflow = 1,
        }

        /// <summary>ChecklistItemType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ChecklistItemType
        {
            Checkpoint = 0,
            Header = 1,
            Item = 2,
        }

        /// <summary>ChecklistMaster values as the callers name them; spellings of one name are aliases.</summary>
        public enum ChecklistMaster
        {
            CHECKLIST_CHECK_RESULT_MASTER_LIST = 1,
        }

        /// <summary>ChecklistMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum ChecklistMessage
        {
            CannotManageInheritedGroupCodes = 1,
            OperationFailed = 2,
        }

        /// <summary>ChecklistSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum ChecklistSQL
        {
            VALIDATE_PENDING_CHECKLIST = 1,
            MASTER_CHECKLIST_DATA = 2,
            CHECKLIST_DETAILS = 3,
            CHECKLIST_ATTACHMENT_DETAILS = 4,
        }

        /// <summary>CheckListStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum CheckListStatus
        {
            Closed = 1,
        }

        /// <summary>ChecklistTypeMaster values as the callers name them; spellings of one name are aliases.</summary>
        public enum ChecklistTypeMaster
        {
            InvalidDataRequest = 1,
        }

        /// <summary>CHECKOUT_TYPE values as the callers name them; spellings of one name are aliases.</summary>
        public enum CHECKOUT_TYPE
        {
            ADDITIONAL_ATTACHMENT = 1,
            GENERAL_REV = 2,
            LICENCE_ATTACHMOVE = 3,
            MOVE_DOC = 4,
            NEW_REV = 5,
            REVISE_RELEASED_DOC_ON_COMMENTS = 6,
            SENT_BACK = 7,
            UPLOAD_REPLACE = 8,
            UPLOAD_REPLACE_WITH_COMMENTS = 9,
        }

        /// <summary>CheckOutStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum CheckOutStatus
        {
            Checked_Out = 1,
        }

        /// <summary>CheckPointSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum CheckPointSQL
        {
            GET_COUNT_RESULT_POINT = 1,
        }

        /// <summary>CIItem values as the callers name them; spellings of one name are aliases.</summary>
        public enum CIItem
        {
            UpdateXchangeStatus = 1,
        }

        /// <summary>ClassificationTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ClassificationTypes
        {
            ENGAGEMENT = 1,
            IMPLEMENTATION = 2,
            OTHER_OPPORTUNITY = 3,
            POSTSALES = 4,
            PREASLES = 5,
            REQUIREMENT = 6,
            TASK = 7,
        }

        /// <summary>ClientAccount groups the enums below.</summary>
        public static class ClientAccount
        {
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                SELECT_CLIENT_CONTACT_MAIL_SETTINGS_DETAILS = 1,
            }
        }

        /// <summary>ClientMsgType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ClientMsgType
        {
            FrameMailStructureErr = 1,
        }

        /// <summary>ClientState values as the callers name them; spellings of one name are aliases.</summary>
        public enum ClientState
        {
            DELETE = 1,
            NEW = 2,
            NEW_ADD_TO_ALL = 3,
        }

        /// <summary>CMail groups the enums below.</summary>
        public static class CMail
        {
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                EXCEPTION_OCCURED = 1,
                MISSING_PARAMETERS = 2,
            }
        }

        /// <summary>CMessage24 values as the callers name them; spellings of one name are aliases.</summary>
        public enum CMessage24
        {
            ApproverNotHave = 101,
            Mst_TimeSheetApproverDetailNotPassed = 102,
            Mst_TimeSheetApproverNamesNotExist = 103,
            Mst_TimeSheetApproverNotPassed = 104,
            Mst_TimeSheetApproverUserNamesNotExist = 105,
            Mst_TimeSheetApproverUsersNotPassed = 106,
            Mst_TimeSheetUserNamesNotExist = 107,
            Mst_TimeSheetUsersExists = 108,
            Mst_UserNotApprover = 109,
        }

        /// <summary>CMManager values as the callers name them; spellings of one name are aliases.</summary>
        public enum CMManager
        {
            FAILED_TO_GET_CR_OBJ_ID = 1,
            SUCCESSFUL_UPDATE_CR = 2,
        }

        /// <summary>CMN values as the callers name them; spellings of one name are aliases.</summary>
        public enum CMN
        {
            WF_SENDER = 1,
        }

        /// <summary>CMN_WEBAPI_MsgRetriverReg values as the callers name them; spellings of one name are aliases.</summary>
        public enum CMN_WEBAPI_MsgRetriverReg
        {
            FILE_ID_EXISTS_IN_OTHER_PROJECTS_FOR_FILE_NAME = 1,
            FILE_LINKAGE_EXISTS = 2,
            FILE_TYPE_IS_INVALID = 3,
            MISSING_INPUT_VALUES = 4,
            MISSING_MAP_FROM_FILE_ID_OR_FILE_NAME = 5,
            MISSING_MAP_TO_FILE_ID_OR_FILE_NAME = 6,
            NO_LINK_FILE_TYPES_FOR_ORDER = 7,
            UNABLE_TO_FIND_MATCHING_FILE = 8,
            UNEXPECTED_ERROR = 9,
        }

        /// <summary>CMN_WEBAPI_SQLBankReg values as the callers name them; spellings of one name are aliases.</summary>
        public enum CMN_WEBAPI_SQLBankReg
        {
            LATEST_INT_VERSION_GET_PROPERTIES_BY_FILEID = 1,
            LATEST_INT_VERSION_GET_PROPERTIES_BY_FILENAME = 2,
            PR_TO_FROM_FILE_ID_EXISTS_IN_OTHER_PROJECTS_FOR_FILE_NAME = 3,
        }

        /// <summary>CMObjectType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CMObjectType
        {
            Task = 1,
            User = 2,
        }

        /// <summary>CMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum CMode
        {
            /// <summary>
            /// Its one use: ManageGenealogySecurity passes it as the document whose status maps a status-wise document right
            /// (Edit, View, Copy, ...; CSecurity.GetSecurityAccessFieldBasedOnStatus). A node's grant has no document: 0 is refused as none (Security 13), as the
            /// object level's grant passes 0; 1 took document 1's status for every node.
            /// </summary>
            ENABLED = 0,
        }

        /// <summary>CMR groups the enums below.</summary>
        public static class CMR
        {
            /// <summary>SQLBank values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLBank
            {
                DeleteCMRContexts = 1,
            }
        }

        /// <summary>CNRelType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CNRelType
        {
            AUTO_DRIVEN_BY_FORM = 1,
        }

        /// <summary>CObjectType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CObjectType
        {
            eRiskMgmtIssue = 1,
            eRiskMgmtItem = 2,
        }

        /// <summary>Code groups the enums below.</summary>
        public static class Code
        {
            /// <summary>DatabaseSQLId values as the callers name them; spellings of one name are aliases.</summary>
            public enum DatabaseSQLId
            {
                GetServerDetails = 1,
            }
            /// <summary>ServerType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ServerType
            {
                FilePOServer = 1,
            }
        }

        /// <summary>CodeValue values as the callers name them; spellings of one name are aliases.</summary>
        public enum CodeValue
        {
            OTMDocument = 1,
            OTMTask = 2,
        }

        /// <summary>CollaborationOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum CollaborationOperations
        {
            SET_COMPLETE = 1,
        }

        /// <summary>Collection values as the callers name them; spellings of one name are aliases.</summary>
        public enum Collection
        {
        }

        /// <summary>ColumnDataType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ColumnDataType
        {
            DateTime = 1,
        }

        /// <summary>Columns values as the callers name them; spellings of one name are aliases.</summary>
        public enum Columns
        {
            DOC_TYPE = 1,
            FILE_ID = 2,
            GENO_KEY = 3,
            IDOC_ID = 4,
            OBJECT = 5,
            ORDER_ID = 6,
            ORIGINAL_F_NAME = 7,
            UPLOAD_STATUS = 8,
        }

        /// <summary>COLUMNS values as the callers name them; spellings of one name are aliases.</summary>
        public enum COLUMNS
        {
            ACCESSIBILITY = 1,
            CONDITION1 = 2,
            CONDITION2 = 3,
            CONDITION3 = 4,
            CREATED_BY = 5,
            FILE_ID = 6,
            IS_MODULE_DEFAULT = 7,
            IS_MODULE_DEFAULT_PERSONAL = 8,
            LOGIN_NAME = 9,
            MODULE = 10,
            OBJECT_ID = 11,
            OBJECT_SUB_CATEGORY = 12,
            OBJECT_TYPE = 13,
            OPERATOR = 14,
            PROCESS_ID = 15,
            PROPERTY_ID = 16,
            PROPERTY_KEY_VALUE = 17,
            PROPERTY_TYPE = 18,
            PROPERTY_VALUE = 19,
            SL_NO = 20,
            USAGE = 21,
            VIEW_CRITERIA_ID = 22,
            VIEW_ID = 23,
            VIEW_NAME = 24,
            VIEW_TYPE = 25,
            VIEW_USER_DEFAULTS_ID = 26,
        }

        /// <summary>ColumnsName values as the callers name them; spellings of one name are aliases.</summary>
        public enum ColumnsName
        {
            RISK_ID = 1,
            RISK_SOURCE_ID = 2,
        }

        /// <summary>ColumnsToCheckCommon values as the callers name them; spellings of one name are aliases.</summary>
        public enum ColumnsToCheckCommon
        {
            CREATED_BY = 1,
        }

        /// <summary>ColumnsToCheckDeleteView values as the callers name them; spellings of one name are aliases.</summary>
        public enum ColumnsToCheckDeleteView
        {
            PROCESS_ID = 1,
            VIEW_ID = 2,
        }

        /// <summary>ColumnsToCheckUpdateView values as the callers name them; spellings of one name are aliases.</summary>
        public enum ColumnsToCheckUpdateView
        {
            ACCESSIBILITY = 1,
            CONDITION1 = 2,
            CONDITION2 = 3,
            CONDITION3 = 4,
            FILE_ID = 5,
            IS_MODULE_DEFAULT = 6,
            IS_MODULE_DEFAULT_PERSONAL = 7,
            LOGIN_NAME = 8,
            OBJECT_ID = 9,
            OPERATOR = 10,
            PROCESS_ID = 11,
            PROPERTY_ID = 12,
            PROPERTY_KEY_VALUE = 13,
            PROPERTY_TYPE = 14,
            PROPERTY_VALUE = 15,
            SL_NO = 16,
            USAGE = 17,
            VIEW_CRITERIA_ID = 18,
            VIEW_ID = 19,
            VIEW_NAME = 20,
        }

        /// <summary>COMM values as the callers name them; spellings of one name are aliases.</summary>
        public enum COMM
        {
        }

        /// <summary>CommandLine values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommandLine
        {
        }

        /// <summary>Commenting values as the callers name them; spellings of one name are aliases.</summary>
        public enum Commenting
        {
        }

        /// <summary>Comments values as the callers name them; spellings of one name are aliases.</summary>
        public enum Comments
        {
        }

        /// <summary>CommentTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommentTypes
        {
            DISPOSITION = 1,
        }

        /// <summary>CommitmentPaymentTermType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommitmentPaymentTermType
        {
            OtherPayment = 1,
        }

        /// <summary>CommitmentProperties values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommitmentProperties
        {
            Attachments = 1,
            Boq = 2,
            Commitment = 3,
            CommitmentAmountSummary = 4,
        }

        /// <summary>CommitmentQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommitmentQueries
        {
            // 1 is Errors.EXCEPTION, the caught failure CCost.ValidatBetaDistributeCommitmentPeymentTerm reports in the same module: this refusal takes a number of its own.
            COMMITMENT_PAYMENT_NOT_FOUND = 11,
            FORECOAST_FROM_DATE_CANNOT_GRATER_TO_DATE = 2,
            FORECOAST_FROM_DAY_INVALID_SELECTION = 3,
            FORECOAST_TO_DATE_OUTSIDE_ORDER_START_DATE = 4,
            FROM_DATE_CANNOT_BEFORE_PAYMENT_TERM_START_DATE = 5,
            FROM_DATE_CANNOT_BE_GRATER_THAN_END_DATE = 6,
            GET_COMMITMENT_PAYMENT_DETAILS = 7,
            PAYMENT_FROM_TO_DATE_RESTRICTED = 8,
            TO_DATE_CANNOT_AFTER_PAYMENT_TERM_END_DATE = 9,
            ZERO_PLAN_AMOUNT_NOT_ALLOWED = 10,
        }

        /// <summary>COMMON values as the callers name them; spellings of one name are aliases.</summary>
        public enum COMMON
        {
            COMMON_OP_FAILED_ERROR = 1,
        }

        /// <summary>Common groups the enums below and the numbers callers read from it directly.</summary>
        public static class Common
        {
            public const int AccessDeniedForUser = 20495;
            public const int InvalidSecurityId_ObjectTypeW0 = 20496;
            public const int UnknownError = 20497;
            public const int AddUserTransaction = 20498;
            public const int UpdateUserOnObject = 20499;
            public const int AddUserTransaction_Version = 20500;
            public const int UpdateUserOnObject_Version = 20501;
            public const int AddGroupToObject = 20502;
            public const int UpdateGroupOnObject = 20503;
            public const int AddGroupToObject_Version = 20504;
            public const int UpdateGroupOnObject_Version = 20505;
            public const int ADMIN_USER = 1;
            public const int API_REQUEST_MISSING = 2;
            public const int ARGUMENT_VALUE_ERROR = 3;
            public const int CheckDuplicateFileNameSp = 4;
            public const int CheckOrderValidationSp = 5;
            public const int COMMON_CONFIG_SQL = 6;
            public const int COMMON_CUSTOMPOERPTYCANTBENULL = 7;
            public const int COMMON_CUSTOMPROPERTYFORADD = 8;
            public const int COMMON_ERROR_MULTIPLE = 9;
            public const int DATASET_NULL = 10;
            public const int EXCEPTION_GENERIC = 11;
            public const string EXTERNAL_MAIL_ID = "EXTERNAL_MAIL_ID";
            public const int GetOrderFileDetailsSp = 13;
            public const int GetServerDetails = 14;
            public const int IS_NULL = 15;
            public const string MAIL_MODE = "MAIL_MODE";
            public const int NO_CHANGES_MADE = 17;
            public const int NULL_DATASET = 18;
            public const int OTP_SOURCE_CONFIGURATION_MISSING = 19;
            public const int SEC_OBJECT_DTL_BY_ID = 20;
            public const int SEL_OTP_SQL = 21;
            public const string SL_NO = "SL_NO";
            public const int UNHANDLED_EXCEPTION_OCCURRED = 23;
            public const int USER_MOBILE_NO_MISSING = 24;
            public const int USERNAME_NOT_FOUND = 25;
            /// <summary>CommonMessages values as the callers name them; spellings of one name are aliases.</summary>
            public enum CommonMessages
            {
                EXCEPTION = 1,
                INVALID_PARAM = 2,
            }
            /// <summary>CommonMsg values as the callers name them; spellings of one name are aliases.</summary>
            public enum CommonMsg
            {
                Exception = 1,
            }
            /// <summary>CustomProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum CustomProperties
            {
                CheckMandatoryValuesForCustPropFailed = 1,
            }
            /// <summary>Message values as the callers name them; spellings of one name are aliases.</summary>
            public enum Message
            {
                MSG_EXCEPTION_FUNCTION = 1,
            }
            /// <summary>MessageHandler values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageHandler
            {
                GeneralException = 1,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                FailedToSave = 1,
            }
            /// <summary>SatelliteServer groups the enums below.</summary>
            public static class SatelliteServer
            {
                /// <summary>Columns values as the callers name them; spellings of one name are aliases.</summary>
                public enum Columns
                {
                    SERVER_TYPE = 1,
                    SERVER_URL = 2,
                }
                /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
                public enum SQLs
                {
                    SELECT_SERVER_URL_TYPE = 1,
                }
            }
            /// <summary>SQLIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLIndex
            {
                GetSecuritySettings = 30063,
            }
            public const int InvalidInputData = 9301;
        }

        /// <summary>COMMON_MESSAGE_CODE values as the callers name them; spellings of one name are aliases.</summary>
        public enum COMMON_MESSAGE_CODE
        {
            // BIZ_LOGIC's exception text, 1, as BLSubmittal's ValidateDataAttachSubmittalFiles sends it (9 is INIT_VALID's "incomplete" text in CSubmittal.ValidateAttachSubmittalFiles)
            GENERIC_EXCEPTION_MESSAGE = 1,
        }

        /// <summary>CommonAppsMessageControls values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonAppsMessageControls
        {
            E_EXCEPTION = 1,
        }

        /// <summary>CommonContentType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonContentType
        {
            Reject = 1,
        }

        /// <summary>CommonCount values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonCount
        {
            One = 1,
            Three = 3,
            Zero = 0,
        }

        /// <summary>CommonData groups the enums below.</summary>
        public static class CommonData
        {
            /// <summary>AutoSearch values as the callers name them; spellings of one name are aliases.</summary>
            public enum AutoSearch
            {
                ADD = 1,
                DELETE = 2,
                /// <summary>A changed rule row: 11, as ExtentPersonalFolderRule asks ManagePersonalFolderRule to change a rule.</summary>
                EDIT = 11,
            }
        }

        /// <summary>CommonEnumerator groups the enums below.</summary>
        public static class CommonEnumerator
        {
            /// <summary>Field values as the callers name them; spellings of one name are aliases.</summary>
            public enum Field
            {
                LOGIN_NAME = 1,
                STATUS = 2,
                USER_TYPE = 3,
            }
        }

        /// <summary>CommonFieldNames values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonFieldNames
        {
            OPERATION_ID = 1,
            PROCESS_ID = 2,
        }

        /// <summary>CommonFunctionalities values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonFunctionalities
        {
            GET_ALL_ADMINISTRATORS = 30064,
        }

        /// <summary>CommonMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonMessage
        {
            APP_ERROR = 1,
            INVALID_PARAMETERS = 2,
            // Read only by CTimeSheet.GetClientDate under the TimeSheet module, whose TimeSheetMessage takes 1-8 (3 a monthly overtime text): a number apart.
            TAKE_SCREENSHOT_AND_SEND_IT_TO_YOUR_SUPPORT_PERSON = 9,
        }

        /// <summary>CommonMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonMessages
        {
            COULD_NOT_EXECUTE_QUERY = 1,
            DATABASE_CALL_FAILED = 2,
            EMPTYINPUTDATASET = 3,
            ERROR_IN_UPDATE_DATA = 4,
            Exception = 5,
            INVALID_INPUT_TABLES = 6,
            NoRecordsFound = 7,
            RecordNotFound = 8,
            SQL_ERROR = 9,
            UNHANDLED_EXCEPTION = 10,
        }

        /// <summary>CommonMsg values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonMsg
        {
            ACCESS_NOT_ALLOWED = 1,
            BQA_ID_NOT_ALLOWED_ERROR = 9,
            INCIDENTAL_WORKS_NOT_ALLOWED_ERROR = 3,
            INSUFFICIENT_PARAMETERS = 4,
            NO_SPEC_MATCH = 5,
            SPEC_NOT_ALLOWED_ERROR = 6,
            TM_USER_DOES_NOT_HAVE_PERMISSION = 7,
        }

        /// <summary>CommonMsgs values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonMsgs
        {
            AlreadyPresentInInternalDistributionList = 1,
            ChooseValidUsers = 2,
            DuplicateUsersSelected = 3,
            ExceptionOccured = 4,
            InvalidInputData = 5,
            UserNotFound = 6,
        }

        /// <summary>CommonPropertyValues values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonPropertyValues
        {
            Yes = 1,
        }

        /// <summary>CommonQueryBank values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonQueryBank
        {
            GetTaskListSP = 1,
        }

        /// <summary>CommonSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonSQL
        {
            GetDefaultMailByOperationId = 30065,
            GetUserCountForObjectAndControlUserExistStatusSQL = 30066,
        }

        /// <summary>CommonSql values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonSql
        {
            CheckIfTenderIntDistUsersExist = 1,
            CheckIfUsersExist = 2,
            DeleteTenderInternalDist = 3,
        }

        /// <summary>CommonSQLCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonSQLCodes
        {
            GET_APP_REQ_CODE_TOT_COUNT = 1,
        }

        /// <summary>CommonSQLIds values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonSQLIds
        {
            GET_ALL_FILES_UNDER_FOLDER = 30067,
            GET_ALL_FILES_UNDER_FOLDER_NEW = 2,
            GET_MAX_LEVEL_OF_USER_IN_MASTER = 3,
        }

        /// <summary>CommonSQLName values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonSQLName
        {
            GetAttachmentDownloadDetails = 30068,
        }

        /// <summary>CommonSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonSQLs
        {
            DeleteTimesheetApprover = 5,
        }

        /// <summary>CommonType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonType
        {
            INSERT_FAILURE = 1,
        }

        /// <summary>CommonuiMsgs values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommonuiMsgs
        {
            INVALID_INPUT_TABLES_COUNT = 1,
        }

        /// <summary>Communication values as the callers name them; spellings of one name are aliases.</summary>
        public enum Communication
        {
        }

        /// <summary>CommunicationQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum CommunicationQueries
        {
            GetDisplineIdByDisplineCode = 1,
        }

        /// <summary>Community groups the enums below.</summary>
        public static class Community
        {
            /// <summary>ErrorCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ErrorCodes
            {
                CommunityPartnershipErrors = 1,
            }
        }

        /// <summary>Company groups the enums below.</summary>
        public static class Company
        {
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                GetVendorListFromOriginId = 1,
            }
            /// <summary>Type values as the callers name them; spellings of one name are aliases.</summary>
            public enum Type
            {
                INTERNAL = 1,
                VENDOR = 2,
            }
        }

        /// <summary>CompanyLicenseType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CompanyLicenseType
        {
            Expired = 1,
            Perpetual = 2,
            Trail = 3,
        }

        /// <summary>CompanyProject values as the callers name them; spellings of one name are aliases.</summary>
        public enum CompanyProject
        {
        }

        /// <summary>CompanySQLType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CompanySQLType
        {
            WEBSITE = 1,
        }

        /// <summary>CompareAmountBasedOn values as the callers name them; spellings of one name are aliases.</summary>
        public enum CompareAmountBasedOn
        {
            /// <summary>A payment term's PAYMENT_DISTRIBUTION as BetaDistributeCommitmentPeymentTerm reads it: ETC spreads the forecast, LAC the plan.</summary>
            Forecast = Task.BetaDistibutionType.ETC,
            Plan = Task.BetaDistibutionType.LAC,
        }

        /// <summary>ComplBaseDateAndDegree values as the callers name them; spellings of one name are aliases.</summary>
        public enum ComplBaseDateAndDegree
        {
            Completed = 1,
            NotStarted = 2,
        }

        /// <summary>Component groups the enums below.</summary>
        public static class Component
        {
            /// <summary>MailContentType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailContentType
            {
                CalendarSent = 1,
                HTML = 2,
            }
        }

        /// <summary>Condition values as the callers name them; spellings of one name are aliases.</summary>
        public enum Condition
        {
            OriginalTaskFilter = 1,
            TaskIdsFilter = 2,
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>Config groups the enums below.</summary>
        public static class Config
        {
            /// <summary>Enquiries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Enquiries
            {
                GetMessageByOperationAndSubOperation = 1,
            }
        }
    }

    public partial class CEnumerator
    {

        /// <summary>ConfigDetailsOriginType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ConfigDetailsOriginType
        {
            DATABASE = 1,
        }

        /// <summary>ConfigDoc groups the enums below.</summary>
        public static class ConfigDoc
        {
            /// <summary>Fields values as the callers name them; spellings of one name are aliases.</summary>
            public enum Fields
            {
                ALLOW_DUPLICATE_FILE_NAME = 1,
            }
            /// <summary>Tables values as the callers name them; spellings of one name are aliases.</summary>
            public enum Tables
            {
                CONFIG_DOC = 1,
            }
        }

        /// <summary>ConfigPDFConvertableFileTypes groups the enums below.</summary>
        public static class ConfigPDFConvertableFileTypes
        {
            /// <summary>Fields values as the callers name them; spellings of one name are aliases.</summary>
            public enum Fields
            {
                FILE_TYPE = 1,
            }
            /// <summary>Tables values as the callers name them; spellings of one name are aliases.</summary>
            public enum Tables
            {
                PDF_CONVERTABLE_FILETYPES = 1,
            }
        }

        /// <summary>ConfigSQLCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ConfigSQLCodes
        {
            GET_MULTIPLE_ORGANIZATION_NAME = 1,
        }

        /// <summary>Configuration values as the callers name them; spellings of one name are aliases.</summary>
        public enum Configuration
        {
        }

        /// <summary>ConfigurationFolder groups the enums below.</summary>
        public static class ConfigurationFolder
        {
            /// <summary>CorresPondenceMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum CorresPondenceMode
            {
                NOTIFY_UNINTERRUPTED_WORKFORCE = 1,
            }
        }

        /// <summary>ConfigurationGeneral groups the enums below.</summary>
        public static class ConfigurationGeneral
        {
            /// <summary>PropertyType values as the callers name them; spellings of one name are aliases.</summary>
            public enum PropertyType
            {
                CUSTOM_PROPERTY = 1,
            }
        }

        /// <summary>ConfigurationSettings values as the callers name them; spellings of one name are aliases.</summary>
        public enum ConfigurationSettings
        {
            ENABLERESOURCEPOOL = 1,
            INSTANCEHUB = 2,
            INSTANCEUSER = 3,
            SHIFTSTARTTIME = 4,
            TENANTHUB = 5,
            TENANTUSER = 6,
            USERTYPE = 7,
        }

        /// <summary>Connection values as the callers name them; spellings of one name are aliases.</summary>
        public enum Connection
        {
        }

        /// <summary>Constants the callers read: the first year a database date may have, and the table and column names of the order inputs.</summary>
        public static class Constants
        {
            /// <summary>The first year the database's datetime takes (1753).</summary>
            public const int First_Year = 1753;

            /// <summary>Table and column names every input data set uses.</summary>
            public static class InputGeneric
            {
                public const string INPUT_MAIN = "INPUT_MAIN";
                public const string PROCESS_ID = "PROCESS_ID";
            }

            /// <summary>Input table names of the order operations.</summary>
            public static class Orders
            {
                public const string ATTACH_DOCUMENT = "ATTACH_DOCUMENT";
                public const string DETACH_DOCUMENT = "DETACH_DOCUMENT";
            }

            /// <summary>Input column names of the project operations.</summary>
            public static class Project
            {
                public const string IDOC_ID = "IDOC_ID";
            }
        }

        /// <summary>Contact values as the callers name them; spellings of one name are aliases.</summary>
        public enum Contact
        {
        }

        /// <summary>ContactType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ContactType
        {
            Employee = 1,
        }

        /// <summary>Content values as the callers name them; spellings of one name are aliases.</summary>
        public enum Content
        {
            Text = 1,
        }

        /// <summary>CONTENT_TYPE values as the callers name them; spellings of one name are aliases.</summary>
        public enum CONTENT_TYPE
        {
            HTML = 1,
            PLAIN_TEXT = 2,
        }

        /// <summary>ContentCategory values as the callers name them; spellings of one name are aliases.</summary>
        public enum ContentCategory
        {
            WorkflowStarted = 1,
        }

        /// <summary>ContentType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ContentType
        {
            BODY = 1,
            Html = 2,
            MultipleObject = 3,
        }

        /// <summary>ControlsStatuses values as the callers name them; spellings of one name are aliases.</summary>
        public enum ControlsStatuses
        {
            Incorrect = 1,
        }

        /// <summary>ControlTables values as the callers name them; spellings of one name are aliases.</summary>
        public enum ControlTables
        {
            ORDER_TRANSMITTAL_DOCS = 1,
            ORDER_TRANSMITTAL_TYPES = 2,
        }

        /// <summary>COPOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum COPOperations
        {
            // CertifyCOP's update of the certificate in module CER, whose 1 is SendMail's read of the same file (CER #1).
            Certification = 2,
        }

        /// <summary>COPStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum COPStatus
        {
            // The numbering of CertificateOfPayment.Status: a certified certificate is neither a draft nor approved.
            Certified = 6,
        }

        /// <summary>CopyProjectUpdateType: the codes GetSchemaUpdateProject takes, ProjectSettings (every area) first and the
        /// areas in the order its switch lists them (CMaster.CreateUser passes 2 for resources and 3 for user roles,
        /// CUtility.ManageTemplateObjectLink 16 for document templates).</summary>
        public enum CopyProjectUpdateType
        {
            ProjectSettings = 1,
            Resource = 2,
            UserRoles = 3,
            Disciplines = 4,
            TimesheetUsers = 5,
            ServerConfigration = 6,
            SysConfig = 7,
            TransmittalTypes = 8,
            ApprovalStatus = 9,
            InternalStatus = 10,
            MeetingBoards = 11,
            ProjectTypes = 12,
            ProjectReference = 13,
            Area = 14,
            Lifecycle = 15,
            DocTemplate = 16,
            MeetingTemplate = 17,
            LineItem = 18,
            RuleSet = 19,
            Rules = 20,
            Document = 21,
            Correpondence = 22,
            OrderViewResources = 23,
            TimesheetActivities = 24,
            FileMatchingRule = 25,
            LCSDistributionOption = 26,
            ApprovalRequirement = 27,
            NumberingTemplate = 28,
            TransTypeLCS = 29,
            AgeingDays = 30,
            Genealogy = 31,
            DocLinkTypes = 32,
            TransTypeDistributionList = 33,
            TenderInternalDistributionList = 34,
            PackageIPAddress = 35,
            RoleCost = 36,
            TimesheetLockExceptions = 37,
            RuleAccess = 38,
        }

        /// <summary>CoreMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum CoreMessages
        {
            NULL_OBJECT_EXCEPTION = 9,
            PARAMS_CANNOT_BE_NULL_OR_EMPTY = 2,
            SYSTEM_ERROR = 3,
        }

        /// <summary>CoreModules values as the callers name them; spellings of one name are aliases.</summary>
        public enum CoreModules
        {
            DOCUMENTS = 1,
            LINK = 2,
            /// <summary>A BOQ item's custom-property object (ValidateManageBOQ gives it the item's id), GetBOQItemDetails' oBILLOFQUANTITY.</summary>
            ORDER_OPERATIONS = (int)Objects.oBILLOFQUANTITY,
            /// <summary>The specialisation a new BOQ item's custom properties are checked on (ValidateManageBOQ gives it the SPECIALISATION_ID), GetBOQItemDetails' oSPECIALISATION.</summary>
            ORDER_SPECIALISATION = (int)Objects.oSPECIALISATION,
        }

        /// <summary>CoreOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum CoreOperation
        {
            Add = 1,
            Delete = 2,
            Update = 3,
        }

        /// <summary>CORR_SOURCE values as the callers name them; spellings of one name are aliases.</summary>
        public enum CORR_SOURCE
        {
            CORRESPONDENCE_MODULE = 1,
            DOCUMENT_MODULE = 2,
        }

        /// <summary>CorrespondenceFilterCriteria values as the callers name them; spellings of one name are aliases.</summary>
        public enum CorrespondenceFilterCriteria
        {
            SentToMe = 1,
        }

        /// <summary>CorrespondenceSource values as the callers name them; spellings of one name are aliases.</summary>
        public enum CorrespondenceSource
        {
            Internal = 1,
            PAPER = 2,
        }

        /// <summary>CorrespondenceStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum CorrespondenceStatus
        {
            Completed = 1,
        }

        /// <summary>CostMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum CostMessages
        {
            NoData = 1,
            UnableToFindData = 2,
        }

        /// <summary>CostMessageVariations values as the callers name them; spellings of one name are aliases.</summary>
        public enum CostMessageVariations
        {
            ChangeRequestNotFound = 1,
            MissingParameter = 2,
        }

        /// <summary>CostSQLMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum CostSQLMessages
        {
            CHECK_UNIQUE_CHANGE_REQUEST_REF_NO_A = 1,
            UPDATE_CHANGE_REQUEST_HEADER = 2,
        }

        /// <summary>CostSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum CostSQLs
        {
            GET_SPENT_CASH_FLOW_DETAILS = 1,
        }

        /// <summary>CostSQLStatements values as the callers name them; spellings of one name are aliases.</summary>
        public enum CostSQLStatements
        {
            GetVOWDCashFlowDetails = 1,
        }

        /// <summary>CostSQLVariations values as the callers name them; spellings of one name are aliases.</summary>
        public enum CostSQLVariations
        {
            QRYGetChangeRequestHeader = 1,
            QRYGetChangeRequestItemDetail = 2,
            QRYRemoveChangeRequestActivitiesDetail = 3,
            QRYRemoveChangeRequestHeader = 4,
        }

        /// <summary>CountRequiredActivity values as the callers name them; spellings of one name are aliases.</summary>
        public enum CountRequiredActivity
        {
            FROM_EXECUTE = 1,
            FROM_RADAR = 2,
            FROM_WORKINPROCESS = 3,
            TO_EXECUTE = 4,
            TO_RADAR = 5,
            TO_WORKINPROCESS = 6,
        }

        /// <summary>CPMGeneralEnumerator groups the enums below and the numbers callers read from it directly.</summary>
        public static class CPMGeneralEnumerator
        {
            public const string BlockTimesheetWithOutResourceBooking = "BLOCK_TIMESHEET_WITHOUT_RES_BOOKING";
            /// <summary>BlockTimesheeetBookingWithoutResource values as the callers name them; spellings of one name are aliases.</summary>
            public enum BlockTimesheeetBookingWithoutResource
            {
                BlockTimesheet = 1,
            }
        }

        /// <summary>Cr_Obj_Req_Status values as the callers name them; spellings of one name are aliases.</summary>
        public enum Cr_Obj_Req_Status
        {
            APPROVED = 1,
            CANCELLED = 2,
            COMPLETED = 3,
        }

        /// <summary>Cr_Status values as the callers name them; spellings of one name are aliases.</summary>
        public enum Cr_Status
        {
            // The status ApproveCR writes on the change request: ChangeProposal's APPROVED, as CWorkflow.ValidateUpdateRoutingDetails reads an approved change request.
            APPROVED = ChangeProposal.Status.APPROVED,
        }

        /// <summary>CRChangeAction values as the callers name them; spellings of one name are aliases.</summary>
        public enum CRChangeAction
        {
            AutiomatedRevising = 1,
        }

        /// <summary>CRConfigList values as the callers name them; spellings of one name are aliases.</summary>
        public enum CRConfigList
        {
            OBJECT_REVISING_REQUIRED = 1,
        }

        /// <summary>CreateDocScreen values as the callers name them; spellings of one name are aliases.</summary>
        public enum CreateDocScreen
        {
            ExternalReference = 1,
        }

        /// <summary>CRUD values as the callers name them; spellings of one name are aliases.</summary>
        public enum CRUD
        {
            Create = 1,
        }

        /// <summary>CRUD_Operations values as the callers name them; spellings of one name are aliases.</summary>
        public enum CRUD_Operations
        {
            Update = 1,
        }

        /// <summary>CRUDOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum CRUDOperations
        {
            Create = 1,
            Delete = 2,
        }

        /// <summary>CSToShortcut values as the callers name them; spellings of one name are aliases.</summary>
        public enum CSToShortcut
        {
            ChangeSettingsNo = 1,
            ChangeSettingsYes = 2,
        }

        /// <summary>CTender values as the callers name them; spellings of one name are aliases.</summary>
        public enum CTender
        {
            MsgBizBreakingError = 1,
            MsgCheckForAdminUser = 2,
            MsgCheckForExternalMailID = 3,
            MsgCheckForPublishTenderStatus = 4,
            MsgCheckForVendorCount = 5,
            MsgDefaultUserCheck = 6,
            MsgInvalidInput = 7,
            MsgRePublishTenderSubmissionDateCheck = 8,
            SqlCheckAdminUser = 9,
            SqlSelGetPublishTender = 10,
            SqlSelGetVendorDet = 11,
        }

        /// <summary>CTL groups the enums below.</summary>
        public static class CTL
        {
            /// <summary>ValidateProjectContactsSQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum ValidateProjectContactsSQL
            {
                INSUFFICIENT_DATA = 1,
            }
        }

        /// <summary>CustErr values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustErr
        {
            ADD_OPERATION_LOG_FAILED = 1,
            EXCEPTION_OCCURED = 2,
        }

        /// <summary>CustomCharLOVMasterMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomCharLOVMasterMessages
        {
            CUSTOM_CHARACTERISTICS_VALUES_CANNOT_BE_ADDED = 1,
            CUSTOM_CHARACTERISTICS_VALUES_MISSING = 2,
            CUSTOM_CHAR_INVALID = 3,
            CUSTOM_CLASS_CHAR_INVALID = 4,
            CUSTOM_CLASS_CHAR_MISSING = 5,
            ERROR_OCCURED = 6,
            INVALID_DATE = 7,
            INVALID_INTEGER = 8,
            INVALID_NUMERIC = 9,
            INVALID_OBJECT = 10,
            LOV_VALUE_COMMA_ERR = 11,
            LOV_VALUE_MISSING = 12,
            UNEXPECTED_VALUES = 13,
            VALUE_EXCEEDS_DECIMAL = 14,
            VALUE_EXCEEDS_SIZE = 15,
            VALUES_ALREADY_EXIST = 16,
            VALUES_CAN_NOT_BE_DELETED = 17,
        }

        /// <summary>CustomCharLOVMasterSQLTokens values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomCharLOVMasterSQLTokens
        {
            GET_CUSTOM_CHARACTERISTICS_CLASS_MSTR = 1,
            GET_CUSTOM_CHARACTERISTICS_MSTR = 2,
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>CustomCharMaster values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomCharMaster
        {
            AddTableColumn = 30198,
            Characteristics = 2,
            DropColumn = 3,
            DropDBConstraint = 30199,
            GetCharDesignationInfo = 30200,
            GetColumnStructure = 6,
            GetCustomCharInfo = 7,
            UpdateCustomCharMaster = 8,
        }
    }

    public partial class CEnumerator
    {

        /// <summary>CustomCharsQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomCharsQueries
        {
            GetCharsIdForPersoanalFolderFieldList = 1,
        }

        /// <summary>CustomFieldDataTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomFieldDataTypes
        {
            // A characteristic's DATA_TYPE as CMaster stores it (DBManager.DataTypes).
            Date_Time = (int)DBManager.DataTypes.DateTime,
        }

        /// <summary>CustomFieldType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomFieldType
        {
            DATE = 1,
        }

        /// <summary>CustomLovType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomLovType
        {
            CharBased = 1,
            Predefined = 2,
        }

        /// <summary>CustomMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomMessages
        {
            INVALID_VIEW_ID_SUPPLIED = 1,
            REQUIRED_INPUT_MISSING = 2,
            USER_ERROR_SPECIFY_REQUIRED_INPUT_PARAMETER = 3,
        }

        /// <summary>CustomObject groups the enums below.</summary>
        public static class CustomObject
        {
            /// <summary>SqlStatement values as the callers name them; spellings of one name are aliases.</summary>
            public enum SqlStatement
            {
                I95_GET_CHAR_DETAILS_NAMES = 1,
            }
        }

        /// <summary>CustomOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomOperations
        {
            SELECT_YOUR_OWN = 1,
        }

        /// <summary>CustomProperties groups the enums below and the numbers callers read from it directly.</summary>
        public static class CustomProperties
        {
            public const int CustomProperty_MDR = 1;
            public const int CustomProperty_REFLevel = 2;
            public const int GET_CUSTOM_PROPERTY_SETS_MANDATORY_LIST = 3;
            public const int GetObjectCustomPropertyList = 4;
            public const int MandatoryCustomPropertiesNotSaved = 5;
            /// <summary>CustomPropertyObjects values as the callers name them; spellings of one name are aliases.</summary>
            public enum CustomPropertyObjects
            {
                BILLOFQUANTITYITEM = (int)Objects.oBILLOFQUANTITY, // a BOQ item (ManageBOQ saves its properties by its id), as GetBOQItemDetails reads them
            }
            /// <summary>INPUT values as the callers name them; spellings of one name are aliases.</summary>
            public enum INPUT
            {
                CHAR_FIELD = 1,
                CHAR_VALUE = 2,
                LOV_ID = 3,
                OBJECT_ID = 4,
                OBJECT_REV_NO = 5,
                OBJECT_TYPE = 6,
            }
            /// <summary>MessageIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageIndex
            {
                InvalidSchemaSaveProperties = 1,
            }
            /// <summary>ObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectTypes
            {
                DOCUMENT = (int)Objects.DOCUMENT,
                NCR_QUALITY = 2,
                NCR_SAFETY = 3,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                GET_MANDATORY_CUSTOM_PRP_FOR_OBJECT = 1,
            }
            /// <summary>Sqls values as the callers name them; spellings of one name are aliases.</summary>
            public enum Sqls
            {
                getFilteredProperties = 1,
                oCustomPropertiesByObject = 2,
            }
        }

        /// <summary>CustomPropertiesKey values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomPropertiesKey
        {
            MANDATORY_FIELDS = 1,
            MANDATORY_FIELDS_MISSING = 2,
        }

        /// <summary>CustomPropertiesMsgNum values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomPropertiesMsgNum
        {
            MULTIPLE_ALLOWED_IS_ONLY_WHEN_LIST_OF_VAL = 1,
            REMOVE_CUSTOMCHARCLASSUSEDIN_OBJECTS = 2,
            USED_IN_MORE_THAN_ONE_CHAR_EXISTS = 3,
            USERDATA_FOUND = 4,
            USERDATA_FOUND_SHOW_COMMENT = 5,
        }

        /// <summary>CustomPropertsQueryConstants values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomPropertsQueryConstants
        {
            DELETE_FROM_CUSTOM_CLASS_WORKFLOW_LINK = 30069,
            DELETE_FROM_CUSTOM_OBJ_CHAR_VALUES = 30070,
            DELETE_FROM_CUSTOM_OBJ_CHAR_VALUES_HISTORY = 30071,
            DELETE_FROM_CUSTOM_OBJ_TYPE_CLASS_LINK = 4,
            DELETE_FROM_REF_CUST_OBJ_TYP_CLS_LINK_ID = 5,
            GET_CUST_CLASS_LST = 30072,
            GET_CUSTOM_PROPERTIES_MST_LINK_ID = 9,
            INSERT_INTO_REF_LINK_ID = 8,
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>CustomProperty groups the enums below and the numbers callers read from it directly.</summary>
        public static class CustomProperty
        {
            public const int SelectCustomPropertyByObjectAndID = 1;
            /// <summary>CustomPropertyLOVTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum CustomPropertyLOVTypes
            {
                List = 1,
            }
            /// <summary>CustomPropertyTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum CustomPropertyTypes
            {
                Date = (int)global::Wrench_Shared.CEnumerator.DBManager.DataTypes.DateTime,
                Decimal = (int)global::Wrench_Shared.CEnumerator.DBManager.DataTypes.Decimal,
                Integer = (int)global::Wrench_Shared.CEnumerator.DBManager.DataTypes.Integer,
                Text = (int)global::Wrench_Shared.CEnumerator.DBManager.DataTypes.String,
            }
            /// <summary>MessageCode values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageCode
            {
                REQUIRED_NO_PROPS = 1,
            }
        }
    }

    public partial class CEnumerator
    {

        /// <summary>CustomPropertyDataType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomPropertyDataType
        {
            DATETIME = 1,
        }

        /// <summary>CustomPropertyFieldName values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomPropertyFieldName
        {
            OBJECT_ID = 1,
            OBJECT_REV_NO = 2,
            OBJECT_TYPE = 3,
            PROCESS_ID = 4,
        }

        /// <summary>CustomPropertyFilterField values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomPropertyFilterField
        {
            IS_MANDATORY = 1,
            IS_OBSOLETE = 2,
        }

        /// <summary>CustomPropertyLovFormatType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomPropertyLovFormatType
        {
            DESCRIPTION = 1,
            DESCRIPTION_WITH_VALUE = 2,
            LOV_VALUE = 3,
            VALUE_WITH_DESCRIPTION = 4,
        }

        /// <summary>CustomPropertyMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomPropertyMessages
        {
            CUSTOM_TEMPLATE_NULL = 1,
            INVALID_CLASS = 2,
            MANAGE_CUST_CHARACTER_CLASS_LINK_EMPTY_VALUE = 3,
            MANAGE_CUST_CHARACTER_CLASS_LINK_INVALID_DATA_TYPE_PASSED = 4,
        }

        /// <summary>CustomPropertyObjects values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomPropertyObjects
        {
            IDOCx = 1,
        }

        /// <summary>CustomPropertyObjectType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomPropertyObjectType
        {
            PROJECT = 1,
            Task = 2,
        }

        /// <summary>CustomPropertyOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomPropertyOperations
        {
            UPDATE_CUST_CHARACT_CLASS_OBJ_LINK = 1,
        }

        /// <summary>CustomPropertyTableName values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomPropertyTableName
        {
            INPUT_MAIN = 1,
        }

        /// <summary>CustomPropertyTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomPropertyTypes
        {
            Number = 1,
        }

        /// <summary>CustomSearchOperationTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomSearchOperationTypes
        {
            SEARCH = 1,
        }

        /// <summary>CustomSQLInventory values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomSQLInventory
        {
            COUNT_RULE_SET_BY_PROJ_ID = 1,
            VALIDATE_DUP_RULESETNAME = 2,
            VALIDATE_REMOVE_RULE_BY_RULESET_ID = 3,
            VALIDATE_UPDATE_RULE_SET = 4,
        }

        /// <summary>CustomUIType values as the callers name them; spellings of one name are aliases.</summary>
        public enum CustomUIType
        {
            eBPM = 1,
            eCMTClosure = 2,
            eCMTInitiation = 3,
            eLRNClosure = 4,
            eLRNInitiation = 5,
            eMDM = 6,
        }
    }
}
