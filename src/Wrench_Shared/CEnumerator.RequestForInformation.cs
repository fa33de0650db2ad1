using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>RequestForInformation groups the enums below.</summary>
        public static class RequestForInformation
        {
            /// <summary>RFICategory: the categories of an RFI, the same values as Category.</summary>
            public enum RFICategory
            {
                IMPACT = (int)Category.IMPACT,
                TENDERS = (int)Category.TENDERS,
            }
            /// <summary>Category values as the callers name them; spellings of one name are aliases.</summary>
            public enum Category
            {
                GENERAL = 1,
                PROJECT_GENERAL = 2,
                IMPACT = 20446,
                TENDERS = 20447,
            }
            /// <summary>ConversationHistoryCode values as the callers name them; spellings of one name are aliases.</summary>
            public enum ConversationHistoryCode
            {
                ShowInConversation = 1,
            }
            /// <summary>ConversationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ConversationType
            {
                Appointment = 1,
                // A conversation is stored as ConversationTypes.Conversation (ManageRFIConversations writes it).
                Conversation = ConversationTypes.Conversation,
                Forward = 3,
                InternalForward = 4,
                Plan = 5,
                ResolvedRFA = 6,
                SharedOwnConversation = 2,
                SharedParticipantConversation = 8,
            }
            /// <summary>ConversationTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ConversationTypes
            {
                ADD_RESPONSE = 1,
                Answer = 2,
                Approval = 3,
                ChangedStatus = 4,
                ClarificationConversation = 5,
                CloseRFI = 6,
                Conversation = 7,
                // SendRFI looks for the opening conversation, which CreateRFI stores as Conversation.
                OpenConversation = Conversation,
                ReOpenedRFI = 9,
                Response = 10,
                ResponseWithFeedback = 11,
                Rfi = 12,
                NOTE = 13,
                REPLY_FORWARD = 14,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                OperationLog = 1,
                RFI = 2,
                RFIConversation = 3,
                RfiConversation = RFIConversation,
            }
            /// <summary>LogHeader values as the callers name them; spellings of one name are aliases.</summary>
            public enum LogHeader
            {
                ClosedTime = 1,
                ReOpenedTime = 2,
            }
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                NOTIFY_RFI_CLOSE = 1,
                NOTIFY_RFI_CREATION = 2,
                NOTIFY_RFI_FOLLOWUP = 3,
                NOTIFY_RFI_REOPEN = 4,
                NOTIFY_RFI_RESPONDED = 5,
                NOTIFY_RFI_RESPONSE = 6,
                NOTIFY_RFI_UPDATION = 7,
                NOTIFY_RFI_WITHDRAW = 8,
                RFI_BID_SUBMISSION = 9,
                RFI_BLOCK_SCOPE = 10,
                RFI_INVOICE_AUTHORIZATION_FOR_PAYMENT = 11,
                RFI_INVOICE_AUTHORIZATION_FOR_PAYMENT_NOTIFICATION = 12,
                RFI_INVOICE_PAYMENT_APPROVED = 13,
                RFI_PRICING_CC_REQUEST = 14,
                RFI_PRICING_REQUEST = 15,
                RFI_PRICING_RESPONSE = 16,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                FINAL_STATUS_EDIT_RFI_ERROR = 1,
                GENERAL_ERROR = 2,
                INVALID_TASK = 3,
                MSG_ERROR_CONVERSATION_TEXT_EMPTY = 29,
                MSG_ERROR_NO_DATA = 30,
                MSG_ERROR_PARAMETER_OBJECT = 31,
                MSG_ERROR_RFI_PROCESS = 32,
                MSG_ERROR_USER_CANNOT_PERFORM_OPERATION = 33,
                NEW_RFI_EDIT_ERROR = 4,
                NO_OBJECTS_MAPPED = 5,
                NOT_AN_ELIGIBLE_COST_CODE = 6,
                PENDING_RFI_EDIT_ERROR = 7,
                PRIVATE_RFI_EDIT_ERROR = 8,
                PRIVATE_RFI_ERROR = 9,
                RFIConversationRecipientDuplicate = 10,
                RFIConversationRecipientMissing = 11,
                RFIConversationsMissing = 12,
                RFI_COORDINATOR_INVALID = 13,
                RFI_COORDINATOR_MANDATORY_ERROR = 14,
                RFI_COORDINATOR_MANDATORY_ERROR_ACTIVE = 15,
                RFI_DETAILS_NOT_FOUND = 16,
                RFINotAssociatedByYou = 17,
                RFINotExisting = 18,
                RFI_REFNO_EXISTS = 19,
                RFIServiceDataContractNull = 20,
                RFIServiceError = 21,
                RFIStatusRestricted = 22,
                RFI_TYPE_INVALID = 23,
                TARGET_DATE_INVALID = 24,
                TASK_OBJ_ERROR = 25,
                TASK_PROJECT_GENERAL_OBJ_ERROR = 26,
                UserNotExist = 27,
                UserNotProjectMember = 28,
                CANNOT_ADD_SELF_RFI = 20425,
                DUPLICATE_RFI_OBJECTS = 20426,
                DUPLICATE_RFI_RECIPIENTS = 20427,
                DUPLICATE_RFI_REFERENCES = 20428,
                GENERIC_EXCEPTION = 20429,
                MIXED_SUBM_RFI_REFS = 20430,
                MIXED_TENDER_RFI_REFS = 20431,
                NOT_A_TENDER = 20432,
                RECIPIENT_ALREADY_ADDED = 20433,
                REFERENCED_OBJECT_EXIST_IN_RFI = 20434,
                REFERENCED_RFI_NOT_EXIST = 20435,
                RESOURCE_DOESNOT_EXIST = 20436,
                RESOURCE_NOT_IN_PROJECT = 20437,
                RFI_DOC_NOT_EXIST = 20438,
                RFI_DOESNOT_EXIST = 20439,
                RFI_UPDATE_WITH_NO_OBJECTS = 20440,
            }
            /// <summary>MSG values as the callers name them; spellings of one name are aliases.</summary>
            public enum MSG
            {
                CheckRFIClosed = 1,
                GetRFIIDErr = 2,
                IDNotPresent = 3,
                OperationNotAuthorized = 4,
                ProvideConversation = 5,
                UnHandledException = 6,
            }
            /// <summary>Msgs values as the callers name them; spellings of one name are aliases.</summary>
            public enum Msgs
            {
                Exception = 1,
                ReadFail = 2,
                UploadFail = 3,
            }
            /// <summary>ObjectMapOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectMapOperation
            {
                // EditRFI's check reads the objects that ManageRFI then writes: OPERATION_ID 0 inserts, 2 deletes.
                INSERT = 0,
                DELETE = 2,
            }
            /// <summary>ObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectTypes
            {
                FileUpload = 1,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                ADD = 1,
                AddClarification = 2,
                AssigneeChanged = 3,
                Close = 4,
                CoordinatorChanged = 5,
                Create = 6,
                DocumentAdd = 7,
                DocumentLink = 8,
                Edit = 9,
                Email = 10,
                GetRFIDetails = 11,
                OPERATION_ADD_CONVERSATION = 12,
                OPERATION_ATTACHMENT = 13,
                OPERATION_CANCEL = 14,
                OPERATION_CLOSE = 15,
                OPERATION_FORWARD_RFI = 16,
                OPERATION_HOLD = 17,
                OPERATION_RECEIVE = 18,
                OPERATION_REMIND = 19,
                OPERATION_TERMINATE = 20,
                Reassigned = 21,
                ReOpen = 22,
                Reopen = ReOpen,
                REPLY_FORWARD = 23,
                // CloseRFI mails the close of a request as its Resolved case.
                Resolved = Close,
                RFI_DELETE = 25,
                // SendMail frames the mail of a raised request (its Create case) for a submitted or sent one.
                RFI_SUBMIT = Create,
                Send = Create,
                Update = 28,
                UPDATE_STATUS = 29,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                GetRfiDetailsForValidation = 1,
                GetTaskDetailsByProjectID = 2,
                SelectRFIObjectFromMap = 3,
            }
            /// <summary>RecipientType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RecipientType
            {
                NoneWillReceive = 1,
                To = 2,
            }
            /// <summary>RFI values as the callers name them; spellings of one name are aliases.</summary>
            public enum RFI
            {
            }
            /// <summary>RFIColumnNames values as the callers name them; spellings of one name are aliases.</summary>
            public enum RFIColumnNames
            {
                RFI_ID = 1,
                USER_ID = 2,
                LAST_EDITED_BY = 3,
            }
            /// <summary>RFIProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum RFIProperties
            {
                All = 1,
                Base = 2,
                ConveresationAttachments = 3,
                Conversations = 4,
            }
            /// <summary>RFIStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum RFIStatus
            {
                // A response is taken while the request is pending (1, SubmitRFI) or open (2, SendRFI).
                OnHold = 1,
                Invalid = 2,
                Responded = 3,
                PENDING = 20441,
                UNASSIGNED = 20442,
            }
            /// <summary>RFIStatuses values as the callers name them; spellings of one name are aliases.</summary>
            public enum RFIStatuses
            {
                // ValidateCloseRFI reads status 5 as closed.
                Closed = 5,
                New = 0,
                Reopened = 3,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                // The rights the RFI entries ask for, named as CheckRequestForInformationObjectSecurity reads them
                // (RFI levels 1 to 6 of the project): reading an RFI is open to whoever may work on it (level 2).
                Access = UpdateNonDelete,
                Approve = 2,
                ChangeRFI = UpdateNonDelete,
                CloseRFI = Approve,
                CreateNew = 5,
                Delete = 6,
                EDIT = UpdateNonDelete,
                INSERT_OTHER_CONVERSATION = UpdateNonDelete,
                MODIFY = UpdateNonDelete,
                ModuleAccess = CreateNew,
                Operation = UpdateNonDelete,
                ReAssign = UpdateNonDelete,
                Reject = 13,
                SendCompleteRFI = Submit,
                Submit = 15,
                UpdateNonDelete = 16,
                View = UpdateNonDelete,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                GetRevNoDetails = 1,
                GetRFIStatus = 2,
                UpdateRFIConvConvType = 3,
                UpdateRFIDetails = 4,
                GET_RFI = 20443,
                GET_RFI_DETAILS_BASED_ON_PROJ_AND_USER = 20444,
                GET_RFI_OBJECTS = 20445,
            }
            /// <summary>SQLRFI values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLRFI
            {
                GetRFIDetailsAndSend = 1,
                Update_RFIStatus = 2,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                GetConversationListQuery = 1,
                GET_RFI_CONVERSATION_ATTACHMENTS = 2,
                GET_RFI_CONVERSATIONS = 3,
                GetRFIConversationsAttachmentsQuery = 4,
                GetRFIConversationsQuery = 5,
                GET_RFI_DETAILS = 6,
                GET_RFI_OBJECTS = 7,
                GET_RFI_RECIPIENT_DETAILS = 8,
                GET_RFI_RECIPIENTS = 9,
                GET_RFI_REFFERENCES = 10,
            }
            /// <summary>SQLSessions values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLSessions
            {
                GetRfi = 1,
                RemoveConversation = 2,
                RemoveConversationAttachment = 3,
                RemoveConversationAttachments = 4,
                UpdateConversation = 5,
                UpdateConversationAttachment = 6,
                RemoveConversationRecipient = 7,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                // CreateRFI writes a new (draft) request with status 0, SubmitRFI a pending one (1), SendRFI an open one (2).
                ACTIVE = 1,
                Dispatched = 4,
                Draft = 0,
                NEW = 0,
                Open = 2,
                PENDING = 1,
            }
            /// <summary>SQLBank values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLBank
            {
                GetRFIOrderDetails = 1,
                GetRFIConversationDetails = 2,
                UpdateReplyForwardRFI = 3,
            }
            /// <summary>RFIDetails: queries of the RFI SQL bank that read a request and its conversation.</summary>
            public enum RFIDetails
            {
                GetRFIDetails = 101,
                GetRFIConversationDetails = 102,
                GetRFIRecipientsWithTypes = 103,
                GetRFIConversationUserDetails = 104,
                GetRFIConversationDocumentList = 105,
            }
        }
    }
}
