using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Radar groups the enums below and the numbers callers read from it directly.</summary>
        public static class Radar
        {
            public const int RADAR_NODATAINPUT = 1;
            /// <summary>AnalysisTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum AnalysisTypes
            {
            }
        }

        /// <summary>RadarServ values as the callers name them; spellings of one name are aliases.</summary>
        public enum RadarServ
        {
            UpdateLinkOTP = 1,
            ValidateEventMobileNo = 2,
            ValidateLinkMobileNo = 3,
        }

        /// <summary>RadarTaskEmailledTo values as the callers name them; spellings of one name are aliases.</summary>
        public enum RadarTaskEmailledTo
        {
            ASSIGNED_TO = 1,
        }

        /// <summary>ReadKeyFunctions values as the callers name them; spellings of one name are aliases.</summary>
        public enum ReadKeyFunctions
        {
            CHECKCORRESPONDENCEISEXIST = 1,
            DETACHCORRESPONDENCEUPDATETASKID = 2,
            EXCEPTIONFOUND = 3,
            GETCORRESPONDENCE = 4,
            REQUIREDINPUTISMISSING = 5,
            TRIGGERSTRICTSCHEMAVALID = 6,
            UNABLETOPROCESSDATALAYERRETURNEDINVALIDDATA = 7,
            UPDATEALLRELATEDCORRESPONDENCE = 8,
            UPDATERELATEDCORRESPONDENCE = 9,
        }

        /// <summary>ReadStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum ReadStatus
        {
            Unread = 1,
        }

        /// <summary>ReceiveReport values as the callers name them; spellings of one name are aliases.</summary>
        public enum ReceiveReport
        {
        }

        /// <summary>RecipientCheck values as the callers name them; spellings of one name are aliases.</summary>
        public enum RecipientCheck
        {
            DOCORDER_NOT_FOUND = 1,
        }

        /// <summary>Record values as the callers name them; spellings of one name are aliases.</summary>
        public enum Record
        {
        }

        /// <summary>RecordOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum RecordOperations
        {
            Add = 1,
            Delete = 2,
            Modify = 3,
        }

        /// <summary>RecordStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum RecordStatus
        {
            Released = 1,
        }

        /// <summary>RefCriteriaDateType values as the callers name them; spellings of one name are aliases.</summary>
        public enum RefCriteriaDateType
        {
            ForecastFinish = 1,
            ForecastStart = 2,
            PlanFinish = 3,
            PlanStart = 4,
        }

        /// <summary>RefOrderMaster groups the enums below.</summary>
        public static class RefOrderMaster
        {
            /// <summary>Fields values as the callers name them; spellings of one name are aliases.</summary>
            public enum Fields
            {
                ALLOW_DUPLICATE_FILE_NAME = 1,
            }
            /// <summary>Tables values as the callers name them; spellings of one name are aliases.</summary>
            public enum Tables
            {
                ORDER_MASTER = 1,
            }
        }

        /// <summary>RefType values as the callers name them; spellings of one name are aliases.</summary>
        public enum RefType
        {
            Rule = 1,
            Task = 2,
        }

        /// <summary>ReleaseObject values as the callers name them; spellings of one name are aliases.</summary>
        public enum ReleaseObject
        {
            NoIterationsLeft = 1,
        }

        /// <summary>ReleaseStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum ReleaseStatus
        {
            RELEASED = 1,
        }

        /// <summary>RemarksRequired values as the callers name them; spellings of one name are aliases.</summary>
        public enum RemarksRequired
        {
            NotRequired = 1,
        }

        /// <summary>RepObject values as the callers name them; spellings of one name are aliases.</summary>
        public enum RepObject
        {
            UnknownLink = 1,
        }

        /// <summary>ReportMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum ReportMessages
        {
            LogicExceptions = 1,
        }

        /// <summary>Reports groups the enums below.</summary>
        public static class Reports
        {
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                NOMINAL = 1,
            }
        }

        /// <summary>RequestForInformationStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum RequestForInformationStatus
        {
            CANCELLED = 1,
            // Closing writes RequestForInformation.RFIStatuses.Closed (5).
            CLOSED = 5,
        }

        /// <summary>ResMgmt values as the callers name them; spellings of one name are aliases.</summary>
        public enum ResMgmt
        {
            SUBMISSION_UNABLETOFETCH = 1,
        }

        /// <summary>Resource groups the enums below.</summary>
        public static class Resource
        {
            /// <summary>BookingMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum BookingMode
            {
                // TIME_BOOKING_MODE (Project.TimeBookingMode): 0 books roles, 1 resources.
                ResouceBookModel = 1,
                RoleBookMode = 0,
            }
            /// <summary>CUM groups the enums below.</summary>
            public static class CUM
            {
                /// <summary>Features values as the callers name them; spellings of one name are aliases.</summary>
                public enum Features
                {
                    MAIL = 1,
                    SOCIALSIGN = 2,
                }
            }
        }

        /// <summary>Resource_Scheduler values as the callers name them; spellings of one name are aliases.</summary>
        public enum Resource_Scheduler
        {
        }

        /// <summary>ResourceDataMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum ResourceDataMessages
        {
            EXCEPTION_OCCURED = 1,
            INPUT_DATA_NOT_AVAILABLE = 2,
        }

        /// <summary>ResourceMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum ResourceMessages
        {
            GETISSUEDETAILS = 1,
            INVALID_REQUEST = 2,
            LOADING_ERROR = 3,
        }

        /// <summary>ResourceOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum ResourceOperation
        {
            UPDATE = 1,
        }

        /// <summary>Resources values as the callers name them; spellings of one name are aliases.</summary>
        public enum Resources
        {
            USER_GROUPS = 1,
            USERS = 2,
        }

        /// <summary>Resources_Calender values as the callers name them; spellings of one name are aliases.</summary>
        public enum Resources_Calender
        {
            GetCalendarDateAndEndDate = 1,
        }

        /// <summary>Resources_DateRule values as the callers name them; spellings of one name are aliases.</summary>
        public enum Resources_DateRule
        {
            GetDateRuleDetails = 1,
        }

        /// <summary>Resources_Task values as the callers name them; spellings of one name are aliases.</summary>
        public enum Resources_Task
        {
            GetPlanAndForecastDates = 1,
            GetPlanAndForecastDatesOnRule = 2,
            GetRuleDateCriteria = 3,
            GetRuleDetails = 4,
            GetTaskDetails = 5,
            GetTaskRuleDateCriteria = 6,
        }

        /// <summary>ResourceType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ResourceType
        {
            // RejectTimeRequest gives the requester as the reject stage's resource: the stage's standard resource (its owner).
            Employee = (int)Workflow.ResourceType.Resource,
            ExternalOperation = 2,
            User = 3,
        }

        /// <summary>ResponseStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum ResponseStatus
        {
            PartialSuccess = 1,
        }

        /// <summary>ResponseType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ResponseType
        {
        }

        /// <summary>ResultIds groups the enums below.</summary>
        public static class ResultIds
        {
            /// <summary>RADAR values as the callers name them; spellings of one name are aliases.</summary>
            public enum RADAR
            {
                GET_LATEST_REVISION_FILE_DETAILS_BY_FILE_ID = 1,
                UpdateReference_Link = 2,
            }
            /// <summary>TransmittalResult values as the callers name them; spellings of one name are aliases.</summary>
            public enum TransmittalResult
            {
                GET_EMAIL_ADDRESS_BY_TRANS_ID = 1,
                GET_TRANSMITTAL_DETAILS_BY_ID = 2,
                REMOVE_ATTACHMENT_FROM_TM_ON_ID = 3,
                REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID = 4,
                REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID_DOCTYPE = 5,
                REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID_DOCTYPE_FILEID = 6,
                REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID_DOCTYPE_IDOCID = 7,
                REMOVE_TRANSMITTAL_DISTRIBUTIONOPTIONS_FOR_TRANSID_DOCTYPE_IDOCID_FILEID = 8,
                REMOVE_TRANSMITTAL_MAIL_DETAILS = 9,
                UPDATE_TRANS_LAST_GENERATED_NO = 10,
                UPDATE_TRANSMITTAL_MAIN = 11,
            }
        }

        /// <summary>The result that tells a step failed.</summary>
        public const ReturnCode ResultNotOk = ReturnCode.Failure;

        /// <summary>ReturnCode_Client values as the callers name them; spellings of one name are aliases.</summary>
        public enum ReturnCode_Client
        {
            Failure = 1,
            OperationNotPerformed = 2,
            Pending = 3,
            ResubmissionRequired = 4,
            Success = 5,
            SuccessWithException = 6,
        }

        /// <summary>ReturnType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ReturnType
        {
            FAILURE = (int)ReturnCode.Failure,
            SUCCESS = (int)ReturnCode.Success,
        }

        /// <summary>REV values as the callers name them; spellings of one name are aliases.</summary>
        public enum REV
        {
            Completion = 1,
            Engagement = 2,
        }

        /// <summary>ReviseOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum ReviseOperations
        {
            DATA = PartOperation.REVISE,
        }

        /// <summary>RevisionStatusLog values as the callers name them; spellings of one name are aliases.</summary>
        public enum RevisionStatusLog
        {
            Cancelled = 1,
            TakenForTransmittal = 2,
        }

        /// <summary>Rework groups the enums below.</summary>
        public static class Rework
        {
            /// <summary>SQLBank values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLBank
            {
                GetProjectReWork = 1,
            }
        }

        /// <summary>RFDSubStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum RFDSubStatus
        {
            ACKNOWLEDGEMENT = 1,
            DISTRIBUTION = 2,
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>RFI groups the enums below.</summary>
        public static class RFI
        {
            /// <summary>Fields values as the callers name them; spellings of one name are aliases.</summary>
            public enum Fields
            {
                COMPLETED_BY = 1,
                COMPLETED_ON = 2,
            }
        }
    }

    public partial class CEnumerator
    {

        /// <summary>RFI_CONVERSATION_TYPE values as the callers name them; spellings of one name are aliases.</summary>
        public enum RFI_CONVERSATION_TYPE
        {
            NORMAL = 1,
        }

        /// <summary>RFIConversationType values as the callers name them; spellings of one name are aliases.</summary>
        public enum RFIConversationType
        {
            // A request's opening message is stored as RequestForInformation.ConversationTypes.Conversation.
            MESSAGE = 7,
        }

        /// <summary>RFIOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum RFIOperation
        {
            // A new recipient: the number ManageRFI and ValidateManageRFI read on the same rfiRecipients rows (0 insert, 2 delete).
            Add = 0,
            Approve = 2,
        }

        /// <summary>RFIOperationType values as the callers name them; spellings of one name are aliases.</summary>
        public enum RFIOperationType
        {
            CANCEL = 1,
        }

        /// <summary>RFIRecipientType values as the callers name them; spellings of one name are aliases.</summary>
        public enum RFIRecipientType
        {
            Assignee = 1,
            Coordinator = 2,
            NORMAL = 3,
        }

        /// <summary>RFIs values as the callers name them; spellings of one name are aliases.</summary>
        public enum RFIs
        {
            RFIAlreadyAproved = 1,
            UpdateRFIError = 2,
        }

        /// <summary>RFIStates values as the callers name them; spellings of one name are aliases.</summary>
        public enum RFIStates
        {
            // CreateRFI writes a new request with status 0.
            Initiated = 0,
            WaitingForClarification = 2,
        }

        /// <summary>RFIStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum RFIStatus
        {
            ANSWER = 1,
            // CreateRFI writes a new request with status 0; SubmitRFI makes it pending (1).
            NEW = 0,
            OPEN = 3,
            PENDING = 1,
            QUESTION = 5,
            RESPONSE = 6,
        }

        /// <summary>RFITypeOperationEnum values as the callers name them; spellings of one name are aliases.</summary>
        public enum RFITypeOperationEnum
        {
            Add = 1,
            Delete = 2,
            Update = 3,
        }

        /// <summary>Risk groups the enums below.</summary>
        public static class Risk
        {
            /// <summary>_RiskActionProcessSteps values as the callers name them; spellings of one name are aliases.</summary>
            public enum _RiskActionProcessSteps
            {
                // 1 is _RiskProcessSteps.AccessRiskActionFailed, which CRiskManagement.ValidateUpdateRiskAction also asks of RiskManagement: this one takes a number of its own.
                ActionDueDatecannotbelessthanActionStarDate = 12,
                ActionDueDatecannotexceedOverAllGraceDate = 2,
                ActioneeNotallowedtoupdateactiondue = 3,
                ClosedRiskActionCannotEdited = 4,
                Invalidactionmode = 5,
                Invalidactionpriority = 6,
                MoreFieldsToCloseRiskAction = 7,
                RiskActionduecannotexceedriskenddate = 8,
                RiskActionExists = 9,
                UpdateRiskActionFailed = 10,
                ValidateRiskAction = 11,
            }
            /// <summary>_RiskActionQueries values as the callers name them; spellings of one name are aliases.</summary>
            public enum _RiskActionQueries
            {
                GetInvolvedActioneesbasedonactionid = 1,
                Selectriskactionbasedonid = 2,
            }
            /// <summary>_RiskProcessSteps values as the callers name them; spellings of one name are aliases.</summary>
            public enum _RiskProcessSteps
            {
                AccessRiskActionFailed = 1,
            }
            /// <summary>AddAsClosed values as the callers name them; spellings of one name are aliases.</summary>
            public enum AddAsClosed
            {
                No = 0,
                Yes = 1,
            }
            /// <summary>Fields values as the callers name them; spellings of one name are aliases.</summary>
            public enum Fields
            {
                RISK_REGISTER_ID = 1,
                RISK_REGISTER_REF_NO = 2,
                RISK_REGISTER_STATUS = 3,
            }
            /// <summary>FilterFields values as the callers name them; spellings of one name are aliases.</summary>
            public enum FilterFields
            {
                RISK_REGISTER_STATUS = 1,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                change_request = RISK_MASTER,
                eRISK_CAUSE_ANALYSIS_ID = RISK_CAUSE_ANALYSIS,
                RegisterResponse = RISK_REGISTER_RESPONSE,
                RISK_ACTION = 4,
                RISK_CATEGORY_ID = RISK_CATEGORY,
                RISK_CONSEQUENCE_ANALYSIS_ID = RISK_CONSEQUENCE_ANALYSIS,
                RiskConsequenceId = RISK_CONSEQUENCE,
                RISK_REGISTER = 8,
                RISK_MASTER = 9,
                RISK_CATEGORY = 10,
                RISK_CONSEQUENCE = 11,
                RISK_OPERATION_LOG = 12,
                RISK_CONSEQUENCE_ANALYSIS = 13,
                RISK_CAUSE_ANALYSIS = 14,
                RISK_REGISTER_RESPONSE = 15,
            }
            /// <summary>LogDetailsCategory values as the callers name them; spellings of one name are aliases.</summary>
            public enum LogDetailsCategory
            {
                RiskRegister = 1,
                RiskRegisterRemoved = 2,
            }
            /// <summary>MailNotification values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailNotification
            {
                MAIL_SELECT_ACTIONEE_LOGIN_NAME_OLD = 1,
                MAIL_SELECT_NOTIFY_LOGIN_NAME_OLD = 2,
                MAIL_SELECT_OWNER_LOGIN_NAME_OLD = 3,
            }
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                MAIL_SUB_OPERATION_DOSSIER_CHMP_EVENT_PARTICIPANTS = 1,
                MAIL_SUB_OPERATION_DOSSIER_CHMP_EVENT_TASK = 2,
                MAIL_SUB_OPERATION_DOSSIER_REPORT_CREATION = 3,
                MAIL_SUB_OPERATION_DOSSIER_REPORT_DISTRIBUTION = 4,
                MAIL_SUB_OPERATION_DOSSIER_REPORT_GROUP_RATING = 5,
                MAIL_SUB_OPERATION_RISK_ANALYSIS_WORKSHOP_ACTION_ITEM = 6,
                MAIL_SUB_OPERATION_RISK_CHMP_EVENT_MINUTES = 7,
                MAIL_SUB_OPERATION_RISK_CHMP_EVENT_PROPOSAL = 8,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                RiskRegisterIsNotAccessible = 1,
                RiskRegisterIsNotCompleted = 2,
                RiskRegisterNotFound = 3,
            }
            /// <summary>NotificationActionee values as the callers name them; spellings of one name are aliases.</summary>
            public enum NotificationActionee
            {
            }
            /// <summary>Operation values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operation
            {
                Risk_Cause_Analysis_Create = 1,
                Risk_Cause_Analysis_Delete = 2,
                Risk_Cause_Analysis_Set = 3,
            }
            /// <summary>OperationMessages values as the callers name them; spellings of one name are aliases.</summary>
            public enum OperationMessages
            {
                GEN_82001 = 1,
            }
            /// <summary>OperationModuleMessages values as the callers name them; spellings of one name are aliases.</summary>
            public enum OperationModuleMessages
            {
                OperationLog_ERR_GEN_82001 = 1,
                OperationLog_ERR_MODULE_ID_EMPTY_82002 = 2,
                RiskRegister_WRN_ORDER_ALREADY_EXISTS_IN_RISK_REGISTER_82025 = 3,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                MOVE_RISK = 1,
            }
            /// <summary>Register values as the callers name them; spellings of one name are aliases.</summary>
            public enum Register
            {
                INPROGRESS = 1,
            }
            /// <summary>ResponseDetailsOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResponseDetailsOperations
            {
                ADD_RISK_RESPONSE = 1,
                // ManageRiskRegisterResponseDetails removes the responses given at 25 (its first-commit literal).
                REMOVE_RISK_RESPONSE = 25,
            }
            /// <summary>RiskActionMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum RiskActionMode
            {
                ADHOC = 1,
            }
            /// <summary>RiskActionPriority values as the callers name them; spellings of one name are aliases.</summary>
            public enum RiskActionPriority
            {
            }
            /// <summary>RiskActionStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum RiskActionStatus
            {
                CLOSED = (int)CEnumerator.RiskActionStatus.Closed,
                Closed = CLOSED,
            }
            /// <summary>RiskApproach values as the callers name them; spellings of one name are aliases.</summary>
            public enum RiskApproach
            {
            }
            /// <summary>RiskConsequenceType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RiskConsequenceType
            {
                QualTive = 1,
                Financial = 2,
                Income_Expenses = Financial,
            }
            /// <summary>RiskCounter values as the callers name them; spellings of one name are aliases.</summary>
            public enum RiskCounter
            {
                NEXT_OPERATION_LOG_ID = 1,
                NEXT_RISK_ACTION_ID = 2,
                NEXT_RISK_CATEGORY_ID = 3,
                NEXT_RISK_CAUSE_ANALYSIS_ID = 4,
                NEXT_RISK_CONSEQUENCE_ANALYSIS_ID = 5,
                NEXT_RISK_CONSEQUENCE_ID = 6,
                NEXT_RISK_ID = 7,
                NEXT_RISK_REGISTER_RESPONSE_ID = 8,
            }
            /// <summary>RiskRegisterStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum RiskRegisterStatus
            {
                Completed = 2,
            }
            /// <summary>RiskStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum RiskStatus
            {
                Closed = 2,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                AddEdit = 1,
                ADD_UPDATE = 2,
                Create = 3,
                EDIT = 4,
                Edit = EDIT,
                Modify = 5,
                NOMINAL = 6,
                OBJECT_SECURITY = 7,
                PROJECT_SECURITY = 8,
                R = 9,
                READ = 10,
                RiskView = 11,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                DeleteRiskCauseAnalysis = 1,
                GetRiskCause = 2,
                GetRiskCauseAnalysis = 3,
                UpdateRiskCauseAnalysis = 4,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                GetRiskByRiskRegisterID = 1,
                GetRiskRegisterByID = 2,
                UpdateRiskRegisters = 3,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                Closed = 2,
                INPROGRESS = 3,
                Open = 1,
            }
            /// <summary>YesNoOption values as the callers name them; spellings of one name are aliases.</summary>
            public enum YesNoOption
            {
                No = 0,
                Yes = 1,
            }
        }

        /// <summary>Risk_Action_Log_Operations values as the callers name them; spellings of one name are aliases.</summary>
        public enum Risk_Action_Log_Operations
        {
            update = 1,
        }

        /// <summary>RISK_ACTION_SQLS groups the enums below.</summary>
        public static class RISK_ACTION_SQLS
        {
            /// <summary>FIELD_LIST values as the callers name them; spellings of one name are aliases.</summary>
            public static class FIELD_LIST
            {
                public const string RISK_ACTION_SELECTION_FIELDS = "RISK_ACTION_ID,RISK_ID,RISK_ACTION_NAME,RISK_ACTION_STATUS";
            }
            /// <summary>UPDATE_FIELD_LIST values as the callers name them; spellings of one name are aliases.</summary>
            public static class UPDATE_FIELD_LIST
            {
                public const string ACTION_TAKEN = "ACTION_TAKEN";
                public const string ACTION_TAKEN_ON = "ACTION_TAKEN_ON";
                public const string CLOSED_BY = "CLOSED_BY";
                public const string CLOSED_ON = "CLOSED_ON";
                public const string RISK_ACTIONEE_STATUS = "RISK_ACTIONEE_STATUS";
                public const string RISK_ACTION_STATUS = "RISK_ACTION_STATUS";
            }
        }

        /// <summary>RISK_MANAGEMENT_MESSAGE values as the callers name them; spellings of one name are aliases.</summary>
        public enum RISK_MANAGEMENT_MESSAGE
        {
            MSG_UNHANDLED_EXCEPTION = 1,
        }

        /// <summary>RISK_MANAGEMENT_SQLS groups the enums below and the numbers callers read from it directly.</summary>
        public static class RISK_MANAGEMENT_SQLS
        {
            public const int GET_RISK_ACTION_DETAIL_BY_ACTION_ID = 1;
            public const int GET_RISK_DETAIL_BY_RISK_ACTION_ID = 2;
            public const int UPDATE_OPEN_RISK_ACTION = 3;
            public const int UPDATE_OPEN_RISK_ACTION_DETAIL = 4;
            /// <summary>FIELD_LIST values as the callers name them; spellings of one name are aliases.</summary>
            public static class FIELD_LIST
            {
                public const string RISK_SELECTION_FIELDS = "RISK_ID,RISK_STATUS,RISK_ACTION_STATUS,RISK_OWNER,RISK_CREATED_BY";
            }
        }

        /// <summary>RiskActionStatus values as the callers name them; spellings of one name are aliases.</summary>
        /// <remarks>Numbered as ValidateCloseRiskAction's first-commit literals read them (an action or actionee at 2 is closed
        /// already) and as RemoveRiskAction mails for an open action (1); ObjectStatus.CLOSED, which CloseRiskAction writes, is its alias.</remarks>
        public enum RiskActionStatus
        {
            Open = 1,
            Closed = 2,
        }

        /// <summary>RiskActionSubOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum RiskActionSubOperation
        {
            CLOSE = 1,
        }

        /// <summary>RiskAnalyMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum RiskAnalyMode
        {
            eManual = 1,
        }

        /// <summary>RiskCauseAnalysisOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum RiskCauseAnalysisOperations
        {
            roAdd = Risk.Operation.Risk_Cause_Analysis_Create,
            /// <summary>An edited cause row (ValidateManageRiskCauseAnalysis): the OPERATION_ID ManageRiskCauseAnalysis reads as Risk_Cause_Analysis_Set.</summary>
            roManage = Risk.Operation.Risk_Cause_Analysis_Set,
        }

        /// <summary>RiskManagement groups the enums below and the numbers callers read from it directly.</summary>
        public static class RiskManagement
        {
            public const int ERR_UNHANDLED_EXCEPTION = 1;
            public const int VALIDATE_ACCEPTANCE_RESPONSE = 2;
            public const int VALIDATE_CHECKUPDATE = 3;
            public const int VALIDATE_RISK_OBJECTS_EDIT = 4;
            /// <summary>RiskActionDetail values as the callers name them; spellings of one name are aliases.</summary>
            public enum RiskActionDetail
            {
            }
        }

        /// <summary>RiskManagementFunctionIds values as the callers name them; spellings of one name are aliases.</summary>
        public enum RiskManagementFunctionIds
        {
            UPDATE_RISK_ACTION = 1,
        }

        /// <summary>RisksMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum RisksMessage
        {
            CREATE_RISK_ACTION_ERROR = 1,
            CREATE_RISK_ACTION_ERROR_INPUT_DETAILS = 2,
        }

        /// <summary>RiskStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum RiskStatus
        {
            Closed = 2,
        }

        /// <summary>ROOTPATH_FIELD_TYPE values as the callers name them; spellings of one name are aliases.</summary>
        public enum ROOTPATH_FIELD_TYPE
        {
            CUSTOM = 1,
        }

        /// <summary>ROOTPATHCREATIONTYPE values as the callers name them; spellings of one name are aliases.</summary>
        public enum ROOTPATHCREATIONTYPE
        {
            configuration = 1,
            custom = 2,
            general = 3,
            wrench_drive = 4,
        }

        /// <summary>RouteSubType values as the callers name them; spellings of one name are aliases.</summary>
        public enum RouteSubType
        {
            TO = 1,
        }

        /// <summary>RoutingComment values as the callers name them; spellings of one name are aliases.</summary>
        public enum RoutingComment
        {
            ReleaseTransmittal = 1,
            TransmittalReleased = 2,
            UserReassigned = 3,
        }

        /// <summary>RoutingComments values as the callers name them; spellings of one name are aliases.</summary>
        public enum RoutingComments
        {
            AUTO_SEND_COMMENT = 1,
            USER_ASSIGNED_FOR_AUTO_SEND = 2,
        }

        /// <summary>RoutingStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum RoutingStatus
        {
            COMPLETED = 1,
            NOTSTARTED = 2,
            OPEN = 3,
        }

        /// <summary>RS_USERMAINTENANCE values as the callers name them; spellings of one name are aliases.</summary>
        public enum RS_USERMAINTENANCE
        {
            RS_EXCEPTION = 1,
            RS_INVALID_INPUT_PARAM = 2,
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>Rule groups the enums below.</summary>
        public static class Rule
        {
            /// <summary>RuleType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RuleType
            {
                NORMAL = 1,
            }
        }
    }

    public partial class CEnumerator
    {

        /// <summary>RuleCondition values as the callers name them; spellings of one name are aliases.</summary>
        public enum RuleCondition
        {
        }

        /// <summary>RuleConditions values as the callers name them; spellings of one name are aliases.</summary>
        public enum RuleConditions
        {
            ELSE = 1,
            FOREACH = 2,
            IF = 3,
        }

        /// <summary>RuleCriteria groups the enums below.</summary>
        public static class RuleCriteria
        {
            /// <summary>MsgNo values as the callers name them; spellings of one name are aliases.</summary>
            public enum MsgNo
            {
                RULE_CRITERIA_DATATABLES_INVALID = 1,
            }
        }

        /// <summary>RuleMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum RuleMessage
        {
            Advanced = 1,
            Normal = 2,
            Problem = 3,
        }

        /// <summary>RuleProgressValueTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum RuleProgressValueTypes
        {
            ProgressSlider = 1,
        }

        /// <summary>Rules values as the callers name them; spellings of one name are aliases.</summary>
        public enum Rules
        {
            Fixed = 1,
        }
    }
}
