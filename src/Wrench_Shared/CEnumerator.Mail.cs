using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Mail groups the enums below and the numbers callers read from it directly.</summary>
        public class Mail : MailBase
        {
            public const int MAIL_FAILED = 20424;
            public const int Bcc = 2; // MAIL_MODE 0 To, 1 Cc, 2 Bcc (CMail.NotifyJointMeasurementSheet, .NotifyIssue)
            public const int Cc = 1;
            public const int External = 3;
            public const int To = 0;
            /// <summary>Action values as the callers name them; spellings of one name are aliases.</summary>
            public enum Action
            {
                eForceBoth = 1,
                eForceHTML = 2,
                ePlainText = 3,
            }
            /// <summary>AttachmentInfo groups the enums below.</summary>
            public static class AttachmentInfo
            {
                /// <summary>Columns values as the callers name them; spellings of one name are aliases.</summary>
                public enum Columns
                {
                    ATTACHMENT_FILE_PATH = 1,
                    FILE_NAME = 2,
                }
            }
            /// <summary>Batch values as the callers name them; spellings of one name are aliases.</summary>
            public enum Batch
            {
                BATCH_MAIL_ID = 1,
            }
            /// <summary>BodyType values as the callers name them; spellings of one name are aliases.</summary>
            public enum BodyType
            {
                ExternalBody = 1,
            }
            /// <summary>CommentType values as the callers name them; spellings of one name are aliases.</summary>
            public enum CommentType
            {
                NormalMessage = 1,
            }
            /// <summary>Constants groups the markers below and the table names callers read from it directly.</summary>
            public static class Constants
            {
                public const string ATTACHMENTS = "ATTACHMENTS";
                public const string INPUT_MAIN = "INPUT_MAIN";
                public const string MAIL_DETAILS = "MAIL_DETAILS";
                /// <summary>Markers of an inline image in a mail body (src="cid:name@id" or src='cid:name@id') and of the data URI that replaces it.</summary>
                public static class ToBase64Fetch
                {
                    public const string INLINE_BREAKER = "\"";
                    public const string INLINE_BREAKER_2 = "'";
                    public const string INLINE_SRC_1 = "src=\"cid:";
                    public const string INLINE_SRC_2 = "src='cid:";
                    public const string INLINE_HEADER = "cid:";
                    public const string CONVERT_BASE64 = "base64";
                }
            }
            /// <summary>Content values as the callers name them; spellings of one name are aliases.</summary>
            public enum Content
            {
                Body = 1,
                FRAMEWORK = 2,
                OTP = 3,
                StaticContent = 4,
            }
            /// <summary>ContentTemplate values as the callers name them; spellings of one name are aliases.</summary>
            public enum ContentTemplate
            {
                TEMPLATE = 1,
            }
            /// <summary>ContentType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ContentType
            {
                BodyWithoutHdrTemplate = 1,
                Dynamic = 2,
                EBody = 3,
                Email = 4,
                ExecutionRequest = 5,
                HTML = 1, // the full mail with recipients: the handlers (CMail.NotifyIssue, NotifyJointMeasurementSheet) frame it as content type 1
                Inline = 7,
                iRTF = 8,
                Item = 9,
                MYDesktop = 10,
                NONE = 0,
                REQUEST = 11,
                SimpleHTML = 12,
                Text = 13,
                TransmittalEmailTemplateContents = 14,
                URL = 15,
            }
            /// <summary>ContentTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ContentTypes
            {
                HTML = 1,
                UPDATE = 2,
                mHtml = 3,
            }
            /// <summary>CUserDetails values as the callers name them; spellings of one name are aliases.</summary>
            public enum CUserDetails
            {
                MAIL_MODE = 1,
            }
            /// <summary>DataFields values as the callers name them; spellings of one name are aliases.</summary>
            public enum DataFields
            {
                EXT_MAIL_TYPE = 1,
                MESSAGE = 2,
                PRIORITY = 3,
                PROCESS_ID = 4,
                SUBJECT = 5,
            }
            /// <summary>DataTables values as the callers name them; spellings of one name are aliases.</summary>
            public enum DataTables
            {
                INPUT_MAIL_RECIPIENTS_EXTERNAL = 1,
                INPUT_MAIL_RECIPIENTS_INTERNAL = 2,
                INPUT_MAIN = 3,
            }
            /// <summary>DomainType values as the callers name them; spellings of one name are aliases.</summary>
            public enum DomainType
            {
                Wrench = 1,
            }
            /// <summary>Duration values as the callers name them; spellings of one name are aliases.</summary>
            public enum Duration
            {
                IMMEDIATE = 1,
            }
            /// <summary>eContentType values as the callers name them; spellings of one name are aliases.</summary>
            public enum eContentType
            {
                HTML = 1,
            }
            /// <summary>EmailMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum EmailMode
            {
                TO = 1,
            }
            /// <summary>eMailMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum eMailMode
            {
                TO = 0, // MAIL_MODE 0 is To (CMail.NotifyJointMeasurementSheet, .NotifyIssue)
            }
            /// <summary>EmailRecipientMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum EmailRecipientMode
            {
                TO = 0, // MAIL_MODE 0 is To (CMail.NotifyJointMeasurementSheet, .NotifyIssue)
            }
            /// <summary>EmailType values as the callers name them; spellings of one name are aliases.</summary>
            public enum EmailType
            {
                BCC_EMAIL = 2, // NotifyRisk writes MAIL_MODE 0, 1 and 2 under these names (To, Cc, Bcc)
                CC_EMAIL = 1,
                TO_EMAIL = 0,
            }
            /// <summary>Errors values as the callers name them; spellings of one name are aliases.</summary>
            public enum Errors
            {
                FETCH_MAIL_EXCEPTION = 1,
            }
            /// <summary>ExtContentType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExtContentType
            {
                HTML = 1,
            }
            /// <summary>ExtendedMailType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExtendedMailType
            {
                Normal = 1,
            }
            /// <summary>ExternalMail_TYPE values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExternalMail_TYPE
            {
                p_iEXTERNAL_MAIL = 1,
            }
            /// <summary>ExternalMailSource values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExternalMailSource
            {
                TO = 0, // MAIL_MODE 0 is To (CMail.NotifyJointMeasurementSheet, .NotifyIssue)
            }
            /// <summary>ExternalMailType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExternalMailType
            {
                BCC = 5,
                EXTERNAL = 1, // the literal 1 of the external-mail rows (CDocument.SendCorrespondenceInternalMail, CChangeManagement.SubmitCR, CMail.ValidateFetchMails "an external mail (EXT_MAIL_TYPE 1)") that MailOperations reads as EXTERNAL
                External = EXTERNAL,
                EXTERNAL_ONLY = 3,
                INCOMING = 4,
                INTERNAL = 0, // the internal-mail schema's default "0" (CMail.ValidateDataInternalMail): a mail saved with it is not sent on at once; CDocument.SendCorrespondenceInternalMail queues its correspondence mails for the external send itself
                Mail = 6,
                Notification = 7,
                OUTGOING = 8,
                PLAIN_MAIL = 9,
                _PLAINTEXT = 10,
            }
            /// <summary>ExternalMailTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExternalMailTypes
            {
                IntraMails = 1,
                NONE = 0,
            }
            /// <summary>ExternalOperationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExternalOperationType
            {
                NONE = 0,
            }
            /// <summary>ExternalRecipients values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExternalRecipients
            {
                EXTERNAL_MAIL_ID = 1,
                MAIL_MODE = 2,
                PROCESS_ID = 3,
            }
            /// <summary>ExtMail values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExtMail
            {
                NCRWeb = 1,
            }
            /// <summary>ExtMailMethodType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExtMailMethodType
            {
                FROM = 1,
            }
            /// <summary>ExtMailOperationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExtMailOperationType
            {
                CLOSE = 1,
                SEND = 2,
            }
            /// <summary>ExtMailType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExtMailType
            {
                ActionMails = 1,
                Active = 11,
                EMail = 2,
                EmailTemplate = 3,
                General_EML = 4,
                NEW = 5,
                Normal = 6,
                Sellatro = 7,
                ToMail = 8,
                ViewProfile = 9,
                WithoutReference = 10,
            }
            /// <summary>ExtMailTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExtMailTypes
            {
                Content = 1,
            }
            /// <summary>FetchMailAuthenticationTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum FetchMailAuthenticationTypes
            {
                BASIC_AUTHENTICATION = 1,
                OAUTH_TOKEN = 2,
            }
            /// <summary>FetchMailServerTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum FetchMailServerTypes
            {
                IMAP_MAIL = (int)MailManager.IMAP,
                METHOD_EXCHANGE_WEB_SERVICE = (int)MailManager.EWS,
                POP3_MAIL = (int)MailManager.POP,
            }
            /// <summary>Folder values as the callers name them; spellings of one name are aliases.</summary>
            public enum Folder
            {
                INBOX = 1,
            }
            /// <summary>Identifier values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifier
            {
                BATCH = 1,
                BatchMail = 2,
                BatchMailId = MAIL_ID,
                EXT_MAIL_LOG = EXT_MAIL_LOG_ID,
                EXT_MAIL_LOG_ID = 5,
                FETCH_MAIL_LOG_ID = 6,
                MAIL = MAIL_ID,
                MAIL_FETCH_LOG = FETCH_MAIL_LOG_ID,
                MAIL_ID = 9,
                MailLog = 10,
            }
            /// <summary>InputExter values as the callers name them; spellings of one name are aliases.</summary>
            public enum InputExter
            {
                BATCH_MAIL_ID = 1,
            }
            /// <summary>InputMlsExt values as the callers name them; spellings of one name are aliases.</summary>
            public enum InputMlsExt
            {
                EXTERNAL_MAIL_ID = 1,
                PROCESS_ID = 2,
            }
            /// <summary>InputMlsInt values as the callers name them; spellings of one name are aliases.</summary>
            public enum InputMlsInt
            {
                LOGIN_NAME = 1,
                PROCESS_ID = 2,
            }
            /// <summary>InputTable values as the callers name them; spellings of one name are aliases.</summary>
            public enum InputTable
            {
                EXTERNAL_MAIL_ID = 1,
                EXT_MAIL_TYPE = 2,
                INPUT_MAIL_RECIPIENTS_EXTERNAL = 3,
                INPUT_MAIL_RECIPIENTS_INTERNAL = 4,
                INPUT_MAIN = 5,
                LOGIN_NAME = 6,
                MAIL_MODE = 7,
                MESSAGE = 8,
                OBJECT_ID = 9,
                OBJECT_TYPE = 10,
                OPERATION_ID = 11,
                PRIORITY = 12,
                PROCESS_ID = 13,
                SUBJECT = 14,
                SUB_OPERATION_ID = 15,
            }
            /// <summary>InputTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum InputTypes
            {
                Regular = 1,
            }
            /// <summary>InternalRecipients values as the callers name them; spellings of one name are aliases.</summary>
            public enum InternalRecipients
            {
                LOGIN_NAME = 1,
                MAIL_MODE = 2,
                PROCESS_ID = 3,
            }
            /// <summary>InternalUsers values as the callers name them; spellings of one name are aliases.</summary>
            public enum InternalUsers
            {
                TO = 0, // MAIL_MODE 0 is To (CMail.NotifyJointMeasurementSheet, .NotifyIssue)
            }
            /// <summary>InterpreterSource values as the callers name them; spellings of one name are aliases.</summary>
            public enum InterpreterSource
            {
                Task = 1,
            }
            /// <summary>MAIL_CONTENT values as the callers name them; spellings of one name are aliases.</summary>
            public enum MAIL_CONTENT
            {
                p_iCONTENT_TYPE_HTML = 1,
            }
            /// <summary>MAIL_RECIPIENT_TYPE values as the callers name them; spellings of one name are aliases.</summary>
            public enum MAIL_RECIPIENT_TYPE
            {
                p_iTO = 1,
            }
            /// <summary>MailBox values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailBox
            {
                Outbox = 1,
            }
            /// <summary>MailContentType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailContentType
            {
                Auto_Route = 1,
                Content = HTML, // CDefectManagement.NotifyIssue's mail with its recipients, framed by CMail.NotifyIssue only as HTML
                HTML = 1, // the full mail with recipients: content type 1, as the mail handlers and CTimeSheet.ApproveTimeRequest give it
                HTML_Pattern = 4,
                NoContent = 8,
                STANDARD = 5,
                Summary = 6,
                TEXT = 7,
            }
            /// <summary>MailCustomFields values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailCustomFields
            {
                To = 1,
            }
            /// <summary>MailFetchLog groups the enums below and the numbers callers read from it directly.</summary>
            public static class MailFetchLog
            {
                public const int TABLE_NAME = 1;
                /// <summary>Columns values as the callers name them; spellings of one name are aliases.</summary>
                public static class Columns
                {
                    public const string BODY_HTML = "BODY_HTML";
                    public const string ERROR = "ERROR";
                    public const string FETCHED_BY = "FETCHED_BY";
                    public const string FETCHED_ON = "FETCHED_ON";
                    public const string MAIL_FETCH_LOG_ID = "MAIL_FETCH_LOG_ID";
                    public const string MAIL_FROM = "MAIL_FROM";
                    public const string MAIL_ID = "MAIL_ID";
                    public const string MAIL_SERVER_UID = "MAIL_SERVER_UID";
                    public const string MAIL_TO = "MAIL_TO";
                    public const string OBJECT_ID = "OBJECT_ID";
                    public const string OBJECT_TYPE = "OBJECT_TYPE";
                    public const string PROCESS_STATUS = "PROCESS_STATUS";
                    public const string RECEIVED_DATE = "RECEIVED_DATE";
                    public const string RECEIVED_TIME = "RECEIVED_TIME";
                    public const string SENDER_NAME = "SENDER_NAME";
                    public const string SUBJECT = "SUBJECT";
                    public const string UNIQUE_MAIL_ID = "UNIQUE_MAIL_ID";
                }
            }
            /// <summary>MailFunctionals values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailFunctionals
            {
                CHANGE_FOLDER_DELETED_MAIL = 1,
                DELETE_FROM_TRASH = 2,
                DELETE_TO_TRASH = 3,
                EXTERNAL_MAILS = 4,
                EXT_MAILS_OUT = 5,
                GET_ACCESSKEY_BATCH_COPY = 6,
                GET_TIMESHEET_TASK_ID_REPLACED = 7,
                INCOMING_EXT_MAILS = 8,
                INSERT_BATCH_MAIL_ID = 9,
                LOAD_MAIL_CONFIG = 10,
                MAKE_MASTERMINDED = 11,
                MARK_EXT_MAIL_PENDING = 12,
                OUTGOING_EXT_MAILS = 13,
                PENDING_EXT_MAILS = 14,
                UPDATE_MAIL_ID = 15,
            }
            /// <summary>MailHeaders values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailHeaders
            {
                EXTERNAL_MAIL_ID = 1,
                EXT_MAIL_TYPE = 2,
                MAIL_MODE = 3,
                MESSAGE = 4,
                OBJECT_ID = 5,
                OBJECT_TYPE = 6,
                OPERATION_ID = 7,
                PRIORITY = 8,
                PROCESS_ID = 9,
                SUBJECT = 10,
                SUB_OPERATION_ID = 11,
            }
            /// <summary>MailIMEMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailIMEMode
            {
                eBcc = 2, // CMail.NotifyMail: "0(To), 1(Cc), 2(Bcc)", the MAIL_MODE its callers set (CDocument.CreateLiveCommentSession/.ManageLiveCommentSessionActvites: MAIL_MODE = 0)
                eCc = 1,
                eTo = 0,
            }
            /// <summary>MailMessages values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailMessages
            {
                INVALID_INPUT = 1,
                INVALIDMAIL = 2,
                NO_RECIPIENTS = 3,
            }
            /// <summary>MailMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailMode
            {
                BCC = 2, // the recipient modes as the first commit's framers write MAIL_MODE: 0 To, 1 Cc, 2 Bcc (CMail.NotifyJointMeasurementSheet, .NotifyIssue, .SendMailUsingSMTP)
                CC = 1,
                General = 3,
                MailTo = 4,
                TO = 0,
                To = TO,
            }
            /// <summary>MailModes values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailModes
            {
                TO = 0, // MAIL_MODE 0 To, 1 Cc, 2 Bcc (CMail.NotifyJointMeasurementSheet, .NotifyIssue); TO and To are one mode
                To = TO,
                Cc = 1,
                Bcc = 2,
            }
            /// <summary>MailObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailObjectType
            {
                eProject_Document = 1,
                INTERNAL_USER = 2,
            }
            /// <summary>MailObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailObjectTypes
            {
                CaseGeneric = 1,
                SendContract = 2,
            }
            /// <summary>MailOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailOperation
            {
                RISKACTION = 1,
            }
            /// <summary>MailOperationList values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailOperationList
            {
                AcceptRequest = 1,
                AccessControl = 2,
                AckNotification = 3,
                ACTION_ITEM_COMPLETION = 4,
                ACTION_ITEM_DELETE = 5,
                ACTION_ITEM_STATUS_CHANGE = 6,
                ApprvChangeReq = 7,
                APRROVE_DOCUMENT_MODIFICATION = 8,
                ArchiveAccess = 9,
                CDProposalRequest = 10,
                CertificateOfPayment = 11,
                ChangeRequestApproval = 12,
                Checklist = 13,
                ChecklistApprove = 14,
                ChecklistReply = 15,
                ClearanceRequest = 16,
                CloseRFIInvite = 17,
                CommercialEvaluation = 18,
                CommercialEvaluationRFQ = 19,
                CommercialProposalTender = 20,
                COMPONENT_BOM = 21,
                COMPONENT_EFL = 22,
                COMPONENT_PRICELIST = 23,
                CreateCnsdrtm = 24,
                CRFI = 184,
                CRRESOURCEDELETED = 142, // CChangeManagement.SendMail compares the literal 142 (query 50, CR_OBJ_ID), the shape of its CRRESOURCEDELETED caller
                CSSheet = 185,
                Dashboard_Issue = 33, // CDefectManagement.NotifyIssue frames with Mail.Operations.IssueManagement (33)
                Dashboard_NCR = 96, // CDefectManagement.NotifyNCR frames with the literal 96
                Dashboard_Risk = 30,
                Dashboard_Snag = 93, // CDefectManagement.NotifySnag frames with Mail.Operations.SnagClosed (93)
                DebitNote = 32,
                DECISION_ASSIGNED = 179,
                DEDocComment = 34,
                DelegateRequest = 144,
                Doc_Comment = 36,
                Document = 27, // CDocument.AddDocument saves its document-added mail under the literal 27
                DocumentAlteration = 44,
                DOCUMENT_ATTACHMENT = 39,
                DocumentCompleted = 40,
                DocumentInvite = 41,
                Email = 42,
                ESCALATE_ASSIGNED = 43,
                EvaluatingPackageA = 175,
                FILE_SHARING_MAIL = 45,
                FINALISED_ENQUIRIES = 46,
                GrantAccess = 47,
                Hold = 48,
                ImplementReq = 49,
                Invoice = 50,
                IssueReply = 94, // CDefectManagement.ProcessIssue frames its status-change mails with the literal 94
                Item = 52,
                LC_AcceptLC = 53,
                LC_Rejected = 54,
                LC_UploadLC = 55,
                LoaLoiIssued = 56,
                MailConfigurationUpdate = 57,
                Mail_Meeting_Mark_Cancel = 58,
                Mail_Meeting_Mark_Close = 59,
                Mail_Meeting_Minute_Reminder = 60,
                Mail_Meeting_Minutes_Approve = 61,
                Mail_Meeting_Participant = 62,
                Mail_Meeting_Start = 63,
                Mail_Meeting_User_Type = 64,
                MasterPush = 65,
                MaterialIssue = 66,
                MaterialRequest = 67,
                MaterialReturn = 68,
                MEETING_CANCELLED = 69,
                MEETING_MINUTES_ADDED = 70,
                MEETING_MINUTES_SAVED = 71,
                MEETING_MINUTES_SEND_SAVE = 72,
                MEETING_PARTICIPANT_NOTIFICATION = 73,
                MEETING_POSTPONED = 74,
                MVPO = 75,
                NCR = 97, // CDefectManagement.UpdateNCR frames the mails of an NCR's changed approver and users with the literal 97
                NCRApprove = 77,
                NCRRecommend = 78,
                NCRReply = 79,
                NegotiationRFQ = 80,
                NegotiationTender = 81,
                NOTIFICATION_ON_ACTION = 82,
                NRFI = 83,
                Observation = 84,
                ObservationApprove = 85,
                ObservationReply = 86,
                OnEscalate = 87,
                OnOverdue = 88,
                OpeningPackageA = 89,
                OpeningRFQ = 90,
                OpeningTechnicalProposal = 91,
                ORDER_NEW_REPORT_RELEASE_M = 92,
                ORDER_NEW_REPORT_RELEASE_MS = 181,
                ORDER_RESUBMISSION = 180,
                PreQualification = 95,
                ProformaInvoice = 182,
                Project = 183,
                ProposalCall = 98,
                PurchaseOrder = 99,
                Quotation = 176,
                Receipt = 177,
                ReceiveProposal = 102,
                Registration = 103,
                ReminderMail = 104,
                RemindOnDue = 105,
                RemindOnOverdue = 106,
                REQUEST_FOR_INFORMATION = 107,
                RESOURCES_MODIFIED = 108,
                REVIEW_OF_TENDER_INFORMATION = 109,
                RFIExpectedDate = 110,
                RFQ = 111,
                RiskApprove = 112,
                RiskReply = 113,
                ROUTING_ASSIGNED = 114,
                ScoreSheet = 115,
                ScrapSalesNote = 116,
                SECUREFILESHARETRANS = 117,
                SnagReply = 118,
                SubmitPackageA = 119,
                SUBMITTAL_APPROVED = 120,
                SUBMITTAL_REPLIED = 121,
                SubmitTechnicalProposal = 122,
                Task = 123,
                TaskOrder = 124,
                TechnicalEvaluation = 125,
                TechnicalProposalTender = 126,
                TENDER_FINALISED = 127,
                Timesheet = 128,
                TRANS_DOCS_SENT = 129,
                Transmittal = 130,
                TSApproval = 138,
                TSHRApprover = 132,
                TSHRApproverList = 133,
                TSRepotees = 134,
                TSWeeklyReminder = 135,
                URFQ = 136,
                VendorPreQualification = 101,
                VendorRegistration = 100,
                Weekday = 139,
                WFReDirect = 140,
                WF_RESTART_ASSIGNED = 141,
                WF_START_ASSIGNED = 186,
                WORKFLOW_ITEM_STATUS_CHANGE = 143,
                WorkOrder = 178,
                WrenchXchangeInvite = 145,
                DataView = 146,
                ReportView = 147,
                LeaveCalendar = 148,
                RecruitFunnel = 149,
                WorkFlowListOwner = 150,
                WorkFlowList = 151,
                Info = 152,
                RepSvrReceive = 153,
                ForgotPassword = 154,
                LicensePurchase = 155,
                Attendance = 156,
                INSTRUCT_OR_CLAIM = 157,
                FOR_APPOINTMENT = 158,
                CHANGE_PROPOSAL_FORM = 159,
                SUBMISSION_FORM = 160,
                CPM_PHOTO_RECEIPT_FORM = 161,
                INCOMING_TRANSMITTAL = 162,
                INTERNAL_LIVE_COMMENTS = 163,
                EXTERNAL_LIVE_COMMENTS = 164,
                FINAL_LIVE_COMMENTS = 165,
                CPM_FIRST_COMMENT_ROUND_INTERNAL = 166,
                CPM_SECOND_COMMENTS_FROM_CLIENT = 167,
                CPM_DETAIL_COMMENTS_FROM_AGENCY = 168,
                TNR_SNAG_LIST = 169,
                TNR_ISSUE_LIST = 170,
                TNR_NCR_LIST = 171,
                CPM_MATERIAL_APPROVAL = 172,
                CPM_EQUIPMENT_APPROVAL = 173,
                DOCUMENTSUBMISSIONREQUEST = 174,
                ENQUIRY = 20227,
            }
            /// <summary>MailOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailOperations
            {
                ReadReceipt = 1,
                ReversionMail = 2,
                Send = 3,
                SubmitAdvice = 4,
            }
            /// <summary>MailOperationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailOperationType
            {
                INCOMING = 1,
                OUTGOING = 2,
                SEND = 3,
                Send = SEND,
                SendFromLogin = 4,
                SendFromPlatform = (int)ExternalMailType.INTERNAL, // CDefectManagement.NotifyIssue saves the issue mails under this EXT_MAIL_TYPE and then queues them for the external send itself, as CDocument.SendCorrespondenceInternalMail does with INTERNAL's
            }
            /// <summary>MailPriority values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailPriority
            {
                eLow = 1,
                NORMAL = 2,
            }
            /// <summary>MailRequest values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailRequest
            {
                BATCH_MAIL_ID = 1,
                EXT_MAIL_TYPE = 2,
                MAIL_ID = 3,
                PROCESS_ID = 4,
                SEND_RECEIVE = 5,
                SUB_OPERATION_ID = 6,
            }
            /// <summary>MailSettings values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSettings
            {
                Event = 1,
                SYSTEM = 2,
                System = USER, // IsMailRequired reads the per-user (login) settings under this name
                USER = 3,
            }
            /// <summary>MailSubOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperation
            {
                eNotificationMail = 1,
                eSubmittalMail = 2,
                EXTERNALRISKACTIONMAIL = 3,
                EXTERNALRISKACTIONNOTITYMAIL = 4,
                EXTERNALRISKACTIONTEAMMAIL = 5,
            }
            /// <summary>MailSubOperationId values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperationId
            {
                WF_AUTO_SEND_MAIL_FROM_BIZ = 1,
            }
            /// <summary>MailSubOperationList values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperationList
            {
                AcceptRequest = 1,
                ArchiveAccess = 2,
                Grant_Access = 3,
                IntrusiveChg = 4,
            }
            /// <summary>MailTables values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailTables
            {
                INPUT_MAIL_RECIPIENTS_EXTERNAL = 1,
                INPUT_MAIL_RECIPIENTS_INTERNAL = 2,
                INPUT_MAIN = 3,
                MAIL_LIST = 4,
            }
            /// <summary>MailTemplateType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailTemplateType
            {
                FormTemplate = 1,
                GenericTemplate = 2,
                Parameteric = 3,
                VERTICAL_TEXT_TABLE = 4,
                HORIZONTAL_TEXT_TABLE = 5,
            }
            /// <summary>MailType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailType
            {
                Email = 1,
                InApp = (int)ExternalMailType.INTERNAL, // CDefectManagement.NotifySnag saves the snag mails under this EXT_MAIL_TYPE and then queues them for the external send (Email) itself
                Mail = 3,
                None = 0,
                Ticked = 4,
            }
            /// <summary>MailTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailTypes
            {
                TO = 0, // the MAIL_MODE To of the framers (MailMode.TO): CTimeSheet.ReSubmitTimeSheet names its approver with it
            }
            /// <summary>MailUserType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailUserType
            {
                To = 0, // MAIL_MODE 0 is To (CMail.NotifyJointMeasurementSheet, .NotifyIssue)
            }
            /// <summary>MailViewSubOption values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailViewSubOption
            {
                SendIndentLoginCredentials = 1,
            }
            /// <summary>MailViewType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailViewType
            {
                VendorLoginRegistration = 1,
            }
            /// <summary>Main values as the callers name them; spellings of one name are aliases.</summary>
            public enum Main
            {
                EXT_MAIL_TYPE = 1,
                MESSAGE = 2,
                OBJECT_ID = 3,
                OBJECT_TYPE = 4,
                OPERATION_ID = 5,
                PRIORITY = 6,
                PROCESS_ID = 7,
                SUBJECT = 8,
                SUB_OPERATION_ID = 9,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                CFG_INVALID_IDENTIFIER = 3,
                DELEGATION_ALREADY_COMPLETED = 4,
                DELEGATION_ALREADY_EXISTS = 5,
                DELEGATION_CANCELLED = 6,
                DELEGATION_COMPLETED = 7,
                DELEGATION_HISTORY_NONE = 8,
                DELEGATION_NONE = 9,
                DELEGATION_STARTED = 10,
                DELEGATION_UNAUTHORIZED = 11,
                FROM_DATE_PAST = 12,
                GET_DELEGATION_HISTORY_ERROR = 13,
                GET_DELEGATION_NONE = 14,
                IDENTIFIER_ERROR = 15,
                INST_ID_NONE = 16,
                INVALID_DATE_RANGE = 17,
                INVALID_MAIL_REQUEST = 1,
                MAIL_CONSTRUCT_FAILURE = 2,
                MANAGE_DELEGATION_ERROR = 18,
                MANAGE_DELEGATION_HISTORY_ERROR = 19,
                NO_IDENTIFIER = 20,
                NON_ADMIN_ACCESS_ERROR = 21,
                PROJECT_ALREADY_DELEGATED = 22,
                RESOURCE_ALREADY_DELEGATED = 23,
                SAME_USER_DELEGATION = 24,
                TO_DATE_PAST = 25,
                UNAUTHORIZED_MODIFICATION = 26,
            }
            /// <summary>Mode values as the callers name them; spellings of one name are aliases.</summary>
            public enum Mode
            {
                TO = 0, // MAIL_MODE 0 is To (CMail.NotifyJointMeasurementSheet, .NotifyIssue)
                To = TO,
            }
            /// <summary>Modes values as the callers name them; spellings of one name are aliases.</summary>
            public enum Modes
            {
                TO = 0, // MAIL_MODE 0 is To (CMail.NotifyJointMeasurementSheet, .NotifyIssue)
            }
            /// <summary>ModeType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ModeType
            {
                TO = 0, // MAIL_MODE 0 is To (CMail.NotifyJointMeasurementSheet, .NotifyIssue)
            }
            /// <summary>ModuleSettings values as the callers name them; spellings of one name are aliases.</summary>
            public enum ModuleSettings
            {
                Workflow = 1,
            }
            /// <summary>OperationKeys values as the callers name them; spellings of one name are aliases.</summary>
            public enum OperationKeys
            {
                TIMESHEET = 1,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                ADD = INTERNAL_MAIL, // the framed mails handed on to be saved (CDefectManagement.ProcessIssue, CDelegation, CTender.ProcessReverseBidAutoClose): the internal-mail schema the handlers fill
                Add = ADD,
                Add_Edit = 2,
                ADD_EMAIL = 3,
                ADD_MAIL_TO_QUEUE = INTERNAL_MAIL,
                ADD_MULTIPLE_USERS = INTERNAL_MAIL, // CVendorManagement.RejectVendorRegistration hands on the mail CMail.NotifyVendorRegistration framed: the internal-mail schema
                AppSaveTask = 6,
                BATCH_MAIL = 7,
                BatchMail = BATCH_MAIL,
                BATCH_SEND = 8,
                CONFIGURE_WRENCH_MARKET = (int)MailOperationList.WrenchXchangeInvite, // CWrenchXchange.EnrollWrenchXchange frames its mail to the Xchange operator with it: CMail.FrameMailStructure's Xchange case (NotifyWrenchXchange)
                Contact = 10,
                CREATE = ADD, // the framed mails CAccessControl.GenerateOTP, CProjects.ManageResource, CTender.RejectTender and CVendorManagement.RemovePrequalificationDetails hand on, and CWorkflow.AutoRouteOnWorkflowStart's schema: the internal-mail schema
                Create = CREATE,
                DefectManagement_Issues = 12,
                DELETE = 13,
                DELETE_FROM_TRASH = 14,
                eInput = 15,
                EmailNotification = 16,
                EmailOutBox = 17,
                ENTRY = 18,
                eSendMail = INTERNAL_MAIL, // CMail.NotifyMail fills the internal-mail schema (INPUT_MAIN with SUBJECT, MESSAGE, OPERATION_ID, PRIORITY, OBJECT_ID/TYPE, EXT_MAIL_TYPE; internal recipients by LOGIN_NAME and MAIL_MODE; external by EXTERNAL_MAIL_ID)
                EXTERNAL_MAIL = 20,
                ExternalMail = EXTERNAL_MAIL,
                ExtMailSend = 21,
                FETCH_EMAILS = 22,
                FORMAL_MAIL = 23,
                FORWARD = 24,
                frame = 25,
                GetloginNames = 26,
                GS_MAIL_ADD = 27,
                INSERT = ADD, // GetInputSchema(INSERT) callers (CMail.NotifyProject, CMail.NotifyTender, CMeeting.GetRoleBasedMeetingMail) fill the internal-mail schema; CMeeting.ManageMinutesAttachment and CDefectManagement.UpdateSnag hand framed mails on
                Insert = INSERT,
                InsertMail = 29,
                INTERNAL_MAIL = 31,
                INSERT_MAIL_INTERNAL = INTERNAL_MAIL,
                iSEND_MAIL = 32,
                IssueManagement = 33,
                LAZY_WRENCH_MAIL = 34,
                MailHarvet = EXTERNAL_MAIL, // CMail.RetryFailedExternalMail sends the reset mail again on the external-mail schema (MAIL_ID, EXT_MAIL_TYPE 1, SEND_RECEIVE 0)
                MAIL_INSERT = 36,
                MAIL_OPERATION_APPLICATION = 37,
                MailOperations = INTERNAL_MAIL, // CPackage.SendPackageMail fills the internal-mail schema (INPUT_MAIN, internal recipients by LOGIN_NAME and MAIL_MODE) and reads MAIL_ID back
                MAIL_PROCESS = 39,
                MailSave = INTERNAL_MAIL, // CDocument.SendCorrespondenceInternalMail saves its mails in the internal-mail schema and reads MAIL_ID back
                MailSend = 41,
                MailSendManagement = 42,
                MailSendReceive = INTERNAL_MAIL,
                MainOperation = EXTERNAL_MAIL, // CChangeManagement.SubmitCR sends the workflow's mails (MAIL_IDS) on the external-mail schema (MAIL_ID, EXT_MAIL_TYPE 1, SEND_RECEIVE 0)
                ManageMailDetails = 45,
                m_Create = 46,
                MOVE_MAIL = 47,
                mSendMail = 48,
                NEW_MAIL = 49,
                NewMailMessage = 50,
                NEWSNAG = 51,
                None = INTERNAL_MAIL,
                Notification = 52,
                Notify = 53,
                NotifyUsers = 54,
                Otp = 55,
                PostMessage = 56,
                PREQUALIFICATION = 57,
                Process = 58,
                ProcessSendEmail = 59,
                ProcessVendorPrequalification = 60,
                Queue = 61,
                Read = 62,
                ReadMailBody = 63,
                RECYCLE = 64,
                RegenerateBidEvaluatorsOTP = 65,
                REJECT_VENDOR_REGISTRATION = 66,
                REMOVE_SNAG = 67,
                RETRIEVE = 68,
                RETRY_FAILED_EXTERNAL_MAIL = 69,
                RingSubmit = 70,
                RiskActionMail = 71,
                SAVE = 72,
                SaveAndSend = 73,
                SaveBatch = 74,
                SaveDispositions = INTERNAL_MAIL,
                SaveMail = 76,
                SavePageCommentsImage = 77,
                SEND = INTERNAL_MAIL,
                Send = SEND,
                SendBulkCalendarInvite = 79,
                SendEcsMailRequest = 80,
                SendingMail = 81,
                SendMail = INTERNAL_MAIL, // the framers (CMail.NotifySnag/.NotifyDelegateRequest/.SendMailUsingSMTP, CWorkflow.IsWFDocumentFileUploaded) fill its schema as the internal mail's, and CDelegation, CRiskManagement.UpdateRiskAction, CTimeSheet.submitTimeRequest, CChangeManagement.AcceptRequest hand the framed mails on under it (CDefectManagement.NotifySnag's send of saved snag mails names SendMailAsMailBeeEmail, as .52's of issue mails)
                SendMailAsMailBeeEmail = EXTERNAL_MAIL, // CDefectManagement.NotifyIssue sends the saved mails by MAIL_ID, SEND_RECEIVE and EXT_MAIL_TYPE, the external-mail schema
                SendMailAsMailBeeObject = INTERNAL_MAIL, // CDefectManagement.NotifyIssue saves the mails CMail.NotifyIssue framed in the SingleMail schema under this name
                SendMailRequest = 86,
                SendMailViaApplication = 87,
                SendNewCommentAlert = 88,
                SendReceive = 89,
                SendTaskSchedule = 90,
                SetToMail = 91,
                SingleMail = INTERNAL_MAIL, // CMail.NotifyIssue's schema of one mail with its internal and external recipients
                SnagClosed = 93,
                Templates = INTERNAL_MAIL, // CMail.NotifyNCR's schema of one mail with its operation, object and recipients
                TEST_MAIL = 94,
                Transmit = 95,
                TransmittalRelease = 96,
                UPDATE = INTERNAL_MAIL, // CWrenchXchange.EnrollWrenchXchange hands on the mail CMail.NotifyWrenchXchange framed: the internal-mail schema
                UpdateAppointmentRecipientsMailMessage = 98,
                WRENCHXCHANGE = INTERNAL_MAIL, // CMail.NotifyWrenchXchange fills the internal-mail schema (INPUT_MAIN, internal recipients by LOGIN_NAME, external by EXTERNAL_MAIL_ID)
                SendMailBatch = 20158,
            }
            /// <summary>PreProcSQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum PreProcSQL
            {
                up_PS_GetVendorRecepient = 1,
            }
            /// <summary>Priority values as the callers name them; spellings of one name are aliases.</summary>
            public enum Priority
            {
                CODE_LOW = 1,
                NORMAL = 2,
            }
            /// <summary>Process values as the callers name them; spellings of one name are aliases.</summary>
            public enum Process
            {
                VENDOR_MANAGEMENT = 1,
                WrenchMail = 2,
            }
            /// <summary>ProcessStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProcessStatus
            {
                COMPLETED = 2,
                EXCEPTION = 1,
                FAILURE = 3,
                SUCCESS = 4,
            }
            /// <summary>Recepient values as the callers name them; spellings of one name are aliases.</summary>
            public enum Recepient
            {
                TO = 0, // MAIL_MODE 0 is To (CMail.NotifyJointMeasurementSheet, .NotifyIssue)
            }
            /// <summary>Recipient values as the callers name them; spellings of one name are aliases.</summary>
            public enum Recipient
            {
                TO = 0, // MAIL_MODE 0 is To (CMail.NotifyJointMeasurementSheet, .NotifyIssue)
                To = TO,
            }
            /// <summary>RecipientMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum RecipientMode
            {
                BCC = 2, // CMail.SendMailUsingSMTP stamps MAIL_MODE 0, 1 and 2 as TO, CC and BCC
                CC = 1,
                TO = 0,
                To = TO,
            }
            /// <summary>RecipientModes values as the callers name them; spellings of one name are aliases.</summary>
            public enum RecipientModes
            {
                ActualRecipient = 1,
            }
            /// <summary>RecipientTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum RecipientTypes
            {
                ExternalUser = 1,
                Group = 2,
                User = 3,
            }
            /// <summary>Ref values as the callers name them; spellings of one name are aliases.</summary>
            public enum Ref
            {
                RISK_ACTION = 1,
            }
            /// <summary>RemoveSnagState values as the callers name them; spellings of one name are aliases.</summary>
            public enum RemoveSnagState
            {
                APPROVER = 1,
                CREATOR = 2,
            }
            /// <summary>RiskActionMailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum RiskActionMailSubOperations
            {
                RiskActionReopened = 1,
            }
            /// <summary>SchemaCols values as the callers name them; spellings of one name are aliases.</summary>
            public enum SchemaCols
            {
                EXTERNAL_MAIL_ID = 1,
                EXT_MAIL_TYPE = 2,
                LOGIN_NAME = 3,
                MAIL_MODE = 4,
                MESSAGE = 5,
                OBJECT_ID = 6,
                OBJECT_TYPE = 7,
                OPERATION_ID = 8,
                PRIORITY = 9,
                PROCESS_ID = 10,
                SUBJECT = 11,
                SUB_OPERATION_ID = 12,
            }
            /// <summary>SelectMailMembers values as the callers name them; spellings of one name are aliases.</summary>
            public enum SelectMailMembers
            {
                ORIGIN_ID = 1,
            }
            /// <summary>SendMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum SendMode
            {
                SELFINIT = 1,
            }
            /// <summary>SentMailContentType values as the callers name them; spellings of one name are aliases.</summary>
            public enum SentMailContentType
            {
                Temp_Text = 1,
            }
            /// <summary>Setting values as the callers name them; spellings of one name are aliases.</summary>
            public enum Setting
            {
                AccessLostPassword = 1,
            }
            /// <summary>SnagIntegration values as the callers name them; spellings of one name are aliases.</summary>
            public enum SnagIntegration
            {
                SNAG_ASSIGNED_TO_APPROVER = 1,
                SNAG_NEW_LOG = 2,
                SNAG_QA_REJECT = 3,
                SNAG_SUP_SUB_MSNG = 4,
                SNAG_THREAD_SUB_MSNG = 5,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                GetAutomationSendContractRelatedMails = 1,
                GetBatchMailedSendContractRelatedMails = 2,
                GetMailMessages = 3,
                GetMailMessagesContract = 4,
                GetSendContractRelatedMails = 5,
                UpdateBatchMails = 6,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                FETCH_MAIL_CLOUD_SETTINGS = 1,
                FETCH_MAIL_SETTINGS = 2,
                GET_TEMPLATE = 9,
            }
            /// <summary>SubOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubOperation
            {
                eGetMailList_Grid = 1,
                eGetMailList_GridScopeValid = 2,
            }
            /// <summary>SubOperationKeys values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubOperationKeys
            {
                MISCELLANEOUS = 1,
            }
            /// <summary>Suboperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Suboperations
            {
                BidEvalOTPRegenerate = 1,
                Otp = 2,
            }
            /// <summary>SubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubOperations
            {
                CREATED = 1,
                CREATED_NOTIFY = 2,
                DefectManagement_Issue_Approval = 3,
                DefectManagement_Issue_Assignee_User_Change = 4,
                DefectManagement_Issue_User_Change_Alert = 5,
                Submitted = 6,
                VENDOR_PREQUALIFICATION = 7,
            }
            /// <summary>TemplateOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum TemplateOperations
            {
                LiveSessionNotification = 1,
                Revised = 2,
            }
            /// <summary>TenderMailOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum TenderMailOperation
            {
                Inviation = 1,
            }
            /// <summary>Types values as the callers name them; spellings of one name are aliases.</summary>
            public enum Types
            {
                External = 1,
                Internal = 2,
                NEW_ITEM = 3,
                Normal = 4,
                NOTIFICATION = 5,
            }
            /// <summary>UserModes values as the callers name them; spellings of one name are aliases.</summary>
            public enum UserModes
            {
                NONE = 0,
            }
            /// <summary>IntimationType (SUB_OPERATION_ID of an intimation mail) values as the callers name them; spellings of one name are aliases.</summary>
            public enum IntimationType
            {
                Approve = 1,
                Interested = 2,
            }
            /// <summary>Mail configuration field names.</summary>
            public static class MailConfigs
            {
                public const string EXT_MAIL_PENDING = "EXT_MAIL_PENDING";
            }
            /// <summary>Snag groups the SQL numbers of the snag, issue and NCR mail tables (bank Modules.SNAGS).</summary>
            public static class Snag
            {
                /// <summary>SQL numbers of the snag mail tables.</summary>
                public enum SnagQueryList
                {
                    GET_VERTICAL_DTLS_TNR_SNAG_LIST = 20471,
                    GET_VERTICAL_DTLS_TNR_ISSUE_LIST = 20472,
                    GET_VERTICAL_DTLS_TNR_NCR_LIST = 20473,
                }
            }
            /// <summary>CPM_CommonCoreV2 groups the mail operations and sub-operations of the common core mails.</summary>
            public static class CPM_CommonCoreV2
            {
                /// <summary>Mail operations of the common core mails.</summary>
                public enum MailOperationList
                {
                    REJECT_SUBMISSION = 20474,
                    NON_CONFORMANCE_REPORTS = 20475,
                }
                /// <summary>Mail sub-operations of the common core mails.</summary>
                public enum MailSubOperation
                {
                    REJECT = 20476,
                    RETURN = 20477,
                    CANCEL = 20478,
                }
            }
            /// <summary>Mail sub-operations of the document submission mails.</summary>
            public enum DocumentSubmissionMailSubOperation
            {
                Notify_Submission_Delay_Creator_BySystem = 20479,
            }
            /// <summary>Layout of an HTML table in a mail (HTMLTableDetails.hTMLTableFormat).</summary>
            public enum HTMLTableFormat
            {
                PLAIN = 20480,
                VERTICAL = 20481,
            }
            /// <summary>Kinds of HTML table a mail places (HTMLTableDetails.mailType); the text tables are the template types of the same name.</summary>
            public enum MailPlaceHolders
            {
                VERTICAL_TEXT_TABLE = (int)MailTemplateType.VERTICAL_TEXT_TABLE,
                HORIZONTAL_TEXT_TABLE = (int)MailTemplateType.HORIZONTAL_TEXT_TABLE,
                DRIVER_TABLE = 6,
            }
        }
    }
}
