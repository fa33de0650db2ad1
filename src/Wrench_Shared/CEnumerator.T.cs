using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Table groups the enums below and the numbers callers read from it directly.</summary>
        public static class Table
        {
            public const string INPUT_MAIN = "INPUT_MAIN";
            public const string ORIGIN = "ORIGIN";
            public const string RISK_CAUSE_ANALYSIS = "RISK_CAUSE_ANALYSIS";
            public const string WF_RUN = "WF_RUN";
            /// <summary>Document values as the callers name them; spellings of one name are aliases.</summary>
            public enum Document
            {
                INPUT_USERS = 1,
                IS_MODIFIED = 2,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                FIELD_NAME = 1,
                INPUT_GROUPS = 2,
                INPUT_SECURITY_DETAILS = 3,
                INPUT_USERS = 4,
                LAST_EDITED_BY = 5,
                LAST_EDITED_ON = 6,
            }
        }

        /// <summary>TableAttributes values as the callers name them; spellings of one name are aliases.</summary>
        public enum TableAttributes
        {
            AREA_RELEASED = 1,
            COMPLETION_CUST_PERCENTAGE_RULE = 2,
            COMPLETION_PERCENTAGE = 3,
            COMPLETION_PERCENTAGE_RULE = 4,
            CUST_PLANNED_VALUE = 5,
            FORECAST_FINISH_DATE = 6,
            INPUT_RULE_CREATE = 7,
            INPUT_RULE_UPDATE = 8,
            IS_PACKAGE_BASED_PROGRESS = 9,
            ORDER_ID = 10,
            ORDER_STATUS = 11,
            PLAN_FINISH_DATE = 12,
            PROCESS_ID = 13,
            PROGRESS_VALUE_TYPE = 14,
            PROJECT_ENQUIRY = 15,
            RULE_DESCRIPTION = 16,
            RULE_ID = 17,
            RULE_TEXT = 18,
            RULE_TEXT_INTERNAL = 19,
            RULE_TYPE = 20,
            SKIP_TASK_RULE_CUSTOM_PROPERTY = 21,
            SL_NO = 22,
            TASK_ID = 23,
            WBS_ID = 24,
        }

        /// <summary>TableName values as the callers name them; spellings of one name are aliases.</summary>
        public enum TableName
        {
            INPUT_MAIN = 1,
            INPUT_PACKAGE_DOC_ADD = 2,
            INPUT_PACKAGE_USERS_ADD = 3,
            INPUT_TRANS_USERS = 4,
            USER_MST = 5,
        }

        /// <summary>TableNames values as the callers name them; spellings of one name are aliases.</summary>
        public enum TableNames
        {
            INPUT_CRITERIA_ADD = 1,
            INPUT_CRITERIA_ADD_KEYVALUE = 2,
            INPUT_CRITERIA_REMOVE = 3,
            INPUT_MAIL_ATTACHMENT = 4,
            INPUT_MAIL_RECIPIENTS_EXTERNAL = 5,
            INPUT_MAIL_RECIPIENTS_INTERNAL = 6,
            INPUT_MAIN = 7,
            INPUT_VIEW_USER_DEFAULTS_ADD = 8,
            INPUT_VIEW_USER_VISIBILITY = 9,
            MAIL_ATTACHMENTS = 10,
            MAIL_BOX = 11,
            MAIL_RECIPIENTS = 12,
            MAIL_RECIPIENTS_EXTERNAL = 13,
            MAIL_SETTINGS_SYS = 14,
            ORDER_MASTER = 15,
            WF_MODULE_MANGER = 16,
            WF_TEAM_CC_RES_DET = 17,
            WF_TEAM_CUS_MAIL_GROUP_DET = 18,
            WF_TEAM_CUS_MAIL_RES_DET = 19,
            WF_TEAM_ESCAL_GROUP = 20,
            WF_TEAM_ESCAL_USER = 21,
            WF_TEAM_MST = 22,
            WF_TEAM_RES_DET = 23,
            WF_TEAM_STAGE_CC_RES_GROUP = 24,
            WF_TEAM_STAGE_ORIGIN_DTLS = 25,
            WF_TEAM_STAGE_RES_GROUP = 26,
            ADD_RULE_SET = 27,
            UPDATE_RULE_SET = 28,
            REMOVE_RULE_SET = 29,
            ORDER_RULE_SET_MSTR = 30,
            ORDER_RULE = 31,
        }

        /// <summary>Tables groups the enums below and the numbers callers read from it directly.</summary>
        public static class Tables
        {
            /// <summary>The name of the table a number of this class stands for (the member's own name).</summary>
            public static string Name(int iTable)
            {
                foreach (System.Reflection.FieldInfo oField in typeof(Tables).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                {
                    if (oField.FieldType == typeof(CNamedNumber) && (int)(CNamedNumber)oField.GetValue(null) == iTable)
                    {
                        return oField.Name;
                    }
                }
                return iTable.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            public static readonly CNamedNumber APPROVAL_HISTORY = new CNamedNumber(1, nameof(APPROVAL_HISTORY));
            public static readonly CNamedNumber APPROVERS = new CNamedNumber(2, nameof(APPROVERS));
            public static readonly CNamedNumber CR_MST = new CNamedNumber(3, nameof(CR_MST));
            public static readonly CNamedNumber CR_OBJECTS = new CNamedNumber(4, nameof(CR_OBJECTS));
            public static readonly CNamedNumber CR_REQUESTS = new CNamedNumber(5, nameof(CR_REQUESTS));
            public static readonly CNamedNumber DELEGATION_DTL = new CNamedNumber(6, nameof(DELEGATION_DTL));
            public static readonly CNamedNumber DELEGATION_FILTER_OBJECTS = new CNamedNumber(7, nameof(DELEGATION_FILTER_OBJECTS));
            public static readonly CNamedNumber DELEGATION_HISTORY = new CNamedNumber(8, nameof(DELEGATION_HISTORY));
            public static readonly CNamedNumber DELEGATION_ITEMS = new CNamedNumber(9, nameof(DELEGATION_ITEMS));
            public static readonly CNamedNumber DELEGATION_LIST = new CNamedNumber(10, nameof(DELEGATION_LIST));
            public static readonly CNamedNumber DELEGATION_REQUEST = new CNamedNumber(11, nameof(DELEGATION_REQUEST));
            public static readonly CNamedNumber DELEGATION_RESOURCE_DTL = new CNamedNumber(12, nameof(DELEGATION_RESOURCE_DTL));
            public static readonly CNamedNumber DELEGATION_USERS = new CNamedNumber(13, nameof(DELEGATION_USERS));
            public static readonly CNamedNumber DOC_INFO = new CNamedNumber(14, nameof(DOC_INFO));
            public static readonly CNamedNumber DOCUMENT_CONTROLLERS = new CNamedNumber(15, nameof(DOCUMENT_CONTROLLERS));
            public static readonly CNamedNumber DOCUMENTS = new CNamedNumber(16, nameof(DOCUMENTS));
            public static readonly CNamedNumber FILE_BATCH = new CNamedNumber(17, nameof(FILE_BATCH));
            public static readonly CNamedNumber FILE_BATCH_DTL = new CNamedNumber(18, nameof(FILE_BATCH_DTL));
            public static readonly CNamedNumber FILE_INDEX = new CNamedNumber(19, nameof(FILE_INDEX));
            public static readonly CNamedNumber INPUT_MAIL_RECIPIENTS_EXTERNAL = new CNamedNumber(20, nameof(INPUT_MAIL_RECIPIENTS_EXTERNAL));
            public static readonly CNamedNumber INPUT_MAIL_RECIPIENTS_INTERNAL = new CNamedNumber(21, nameof(INPUT_MAIL_RECIPIENTS_INTERNAL));
            public static readonly CNamedNumber INPUT_MAIN = new CNamedNumber(22, nameof(INPUT_MAIN));
            public static readonly CNamedNumber INPUT_OBJECTS = new CNamedNumber(23, nameof(INPUT_OBJECTS));
            public static readonly CNamedNumber LOGIN_OTP = new CNamedNumber(24, nameof(LOGIN_OTP));
            public static readonly CNamedNumber MEETING_HEADER = new CNamedNumber(25, nameof(MEETING_HEADER));
            public static readonly CNamedNumber MEETING_USERS = new CNamedNumber(26, nameof(MEETING_USERS));
            public static readonly CNamedNumber ORDER_AREA = new CNamedNumber(27, nameof(ORDER_AREA));
            public static readonly CNamedNumber ORDER_GROUP = new CNamedNumber(28, nameof(ORDER_GROUP));
            public static readonly CNamedNumber ORDER_MASTER = new CNamedNumber(29, nameof(ORDER_MASTER));
            public static readonly CNamedNumber ORDER_OPERATION_LOG = new CNamedNumber(30, nameof(ORDER_OPERATION_LOG));
            public static readonly CNamedNumber PACKAGE_HDR = new CNamedNumber(31, nameof(PACKAGE_HDR));
            public static readonly CNamedNumber PACKAGE_HEADER = new CNamedNumber(32, nameof(PACKAGE_HEADER));
            public static readonly CNamedNumber PACKAGE_OPERATION_LOG = new CNamedNumber(33, nameof(PACKAGE_OPERATION_LOG));
            public static readonly CNamedNumber PROCESS_DETAILS = new CNamedNumber(34, nameof(PROCESS_DETAILS));
            public static readonly CNamedNumber REV_SERIES_DTL_MSTR = new CNamedNumber(35, nameof(REV_SERIES_DTL_MSTR));
            public static readonly CNamedNumber RISK_REGISTER_DTL = new CNamedNumber(36, nameof(RISK_REGISTER_DTL));
            public static readonly CNamedNumber RISK_SOURCE_MASTER = new CNamedNumber(37, nameof(RISK_SOURCE_MASTER));
            public static readonly CNamedNumber SYS_CONFIG = new CNamedNumber(38, nameof(SYS_CONFIG));
            public static readonly CNamedNumber TRANSMITTAL_HEADER = new CNamedNumber(39, nameof(TRANSMITTAL_HEADER));
            public static readonly CNamedNumber TRANSMITTAL_USERS = new CNamedNumber(40, nameof(TRANSMITTAL_USERS));
            public static readonly CNamedNumber USER_MSTR = new CNamedNumber(41, nameof(USER_MSTR));
            public static readonly CNamedNumber VIEW_HEADER = new CNamedNumber(42, nameof(VIEW_HEADER));
            public static readonly CNamedNumber WBS_OBJECTS = new CNamedNumber(43, nameof(WBS_OBJECTS));
            public static readonly CNamedNumber WF_TEAM_MST = new CNamedNumber(44, nameof(WF_TEAM_MST));
            public static readonly CNamedNumber XREF_DETAILS = new CNamedNumber(45, nameof(XREF_DETAILS));
            /// <summary>Administration values as the callers name them; spellings of one name are aliases.</summary>
            public static class Administration
            {
                public const string CONFIG_WBS = "CONFIG_WBS";
                public const string WBSLevelDisplayStyle = "WBSLevelDisplayStyle";
            }
            /// <summary>CustomObjectCharLOVValues values as the callers name them; spellings of one name are aliases.</summary>
            public enum CustomObjectCharLOVValues
            {
                CHAR_ID = 1,
                LOV_ID = 2,
                OBJECT_ID = 3,
                OBJECT_REV_NO = 4,
                OBJECT_TYPE = 5,
                TABLE = 6,
            }
            /// <summary>CustomTaskCharDetails values as the callers name them; spellings of one name are aliases.</summary>
            public static class CustomTaskCharDetails
            {
                public const string OBJECT_ID = "OBJECT_ID";
                public const string OBJECT_REV_NO = "OBJECT_REV_NO";
                public const string OBJECT_TYPE = "OBJECT_TYPE";
                public const string ROWGUID = "ROWGUID";
                public const string TABLE = "TABLE";
            }
            /// <summary>Discipline values as the callers name them; spellings of one name are aliases.</summary>
            public static class Discipline
            {
                public const string DISCIPLINE_MSTR = "DISCIPLINE_MSTR";
                public const string ORIGIN_ID = "ORIGIN_ID";
            }
            /// <summary>TaskRuleDetails values as the callers name them; spellings of one name are aliases.</summary>
            public static class TaskRuleDetails
            {
                public const string RULE_ID = "RULE_ID";
                public const string RULE_TEXT_INTERNAL = "RULE_TEXT_INTERNAL";
                public const string TASK_ID = "TASK_ID";
            }
            /// <summary>TaskRulesTrans values as the callers name them; spellings of one name are aliases.</summary>
            public static class TaskRulesTrans
            {
                public const string ACT_FINISH_DATE = "ACT_FINISH_DATE";
                public const string OVERRIDEN_BY = "OVERRIDDEN_BY";
                public const string OVERRIDEN_ON = "OVERRIDDEN_ON";
                public const string RULE_ID = "RULE_ID";
                public const string RULE_OVERRIDEN = "RULE_OVERRIDEN";
                public const string RULE_TYPE = "RULE_TYPE";
            }
            /// <summary>WBSDetails values as the callers name them; spellings of one name are aliases.</summary>
            public static class WBSDetails
            {
                public const string DESCRIPTION = "DESCRIPTION";
                public const string TASK_ID = "TASK_ID";
                public const string WBS_DETAILS = "WBS_DETAILS";
            }
        }

        /// <summary>TablesColumnIDs values as the callers name them; spellings of one name are aliases.</summary>
        public enum TablesColumnIDs
        {
            ConfigTableName = 1,
        }

        /// <summary>Tabulars values as the callers name them; spellings of one name are aliases.</summary>
        public enum Tabulars
        {
            PROCESS_DETAILS = 1,
        }

        /// <summary>Tag values as the callers name them; spellings of one name are aliases.</summary>
        public enum Tag
        {
        }

        /// <summary>TagName values as the callers name them; spellings of one name are aliases.</summary>
        public static class TagName
        {
            public const string GROUP_ID = "GROUP_ID";
            public const string INPUT_GROUPS = "INPUT_GROUPS";
            public const string INPUT_SECURITY_DETAILS = "INPUT_SECURITY_DETAILS";
            public const string INPUT_USERS = "INPUT_USERS";
            public const string LOGIN_NAME = "LOGIN_NAME";
            public const string MODULE_ID = "MODULE_ID";
            public const string SECURITY_ID = "SECURITY_ID";
        }

        /// <summary>Tags: tokens the callers put into queries.</summary>
        public static class Tags
        {
            /// <summary>Stands for a single quote inside a query passed on as a bank parameter (the code's own token).</summary>
            public const string NCS_SINGLE_QUOTES = "*_ZENDAVO_SINGLE_QUOTES_*";
        }

        /// <summary>TaskAdHocAssignRule values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskAdHocAssignRule
        {
        }

        /// <summary>TaskCodeParseStyles values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskCodeParseStyles
        {
            WBSDotNotation = 1,
            WBSTemplateDotNotation = 2,
        }

        /// <summary>TaskConstraintType values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskConstraintType
        {
            AsSoonAsPossible = (int)WBSTaskConstraint.AsSoonAsPossible,
        }

        /// <summary>TaskDependency groups the enums below.</summary>
        public static class TaskDependency
        {
            /// <summary>Fields values as the callers name them; spellings of one name are aliases.</summary>
            public enum Fields
            {
                LINK_TYPE = 1,
                OBJECT_ID = 2,
                OBJECT_TYPE = 3,
            }
        }

        /// <summary>TaskLog values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskLog
        {
        }

        /// <summary>TaskManagement groups the enums below.</summary>
        public static class TaskManagement
        {
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                VALIDATE_SNAG_PARENT_TASK = 1,
                VALIDATE_SNAG_TASK = 2,
            }
        }

        /// <summary>TaskManager groups the enums below.</summary>
        public static class TaskManager
        {
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                EntityTasksToTrigger = 1,
            }
        }

        /// <summary>TaskMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskMessages
        {
            TSK_M254_TASK_DOESNOT_EXIST = 1,
        }

        /// <summary>TaskParseRule values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskParseRule
        {
        }

        /// <summary>TaskPurpose values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskPurpose
        {
            AutoManual = 1,
        }

        /// <summary>TaskQueueQueryTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskQueueQueryTypes
        {
            WITHOUT_SIGN_OFF_DATE = 1,
            WITH_SIGN_OFF_DATE = 2,
        }

        /// <summary>TaskRecurrence values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskRecurrence
        {
        }

        /// <summary>TaskResourceType values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskResourceType
        {
            PRIMARY = 1,
        }

        /// <summary>TaskRule groups the enums below.</summary>
        public static class TaskRule
        {
            /// <summary>Purpose values as the callers name them; spellings of one name are aliases.</summary>
            public enum Purpose
            {
                ManualRefresh = 1,
            }
            /// <summary>RuleType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RuleType
            {
                BMI = 1,
                // CWorkBreakdownStructure.ValidateCreateTaskRule reads RULE_TYPE=0 as a rule, as CreateTaskRuleSet (.115) writes it.
                Rule = 0,
            }
            /// <summary>SQLStatements values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLStatements
            {
                WBS_INF = 1,
            }
        }

        /// <summary>TaskRulesSetType values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskRulesSetType
        {
            // A rule set progressed by hand is a percentage rule set as ManageRuleSet stores RULE_SET_TYPE.
            MANUAL = (int)ProgressValueType.PERCENTAGE,
        }

        /// <summary>TaskRuleType values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskRuleType
        {
            Milestone = 1,
            // A task rule taken from a rule of a rule set is stored with RULE_TYPE 0, as CreateTaskRuleSet and the rule-set refreshes write it.
            Rule = 0,
        }

        /// <summary>Tasks groups the enums below and the numbers callers read from it directly.</summary>
        public static class Tasks
        {
            public const int FetchRemainingLiveCommentSessionActivities = 30011;
            public const int LiveCommentingCheckLinkApproveLifecycle = 30012;
            public const int LiveCommentingGetFileIdsForConsolidatedEntry = 9;
            public const int LiveCommetingPositionFileId = 4;
            /// <summary>MeetingMOM values as the callers name them; spellings of one name are aliases.</summary>
            public enum MeetingMOM
            {
                Chairman = 1,
            }
            /// <summary>MeetingParticipants values as the callers name them; spellings of one name are aliases.</summary>
            public enum MeetingParticipants
            {
                Approver = 1,
                Invitee = 2,
                Organiser = 3,
            }
            /// <summary>ObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectType
            {
                Timesheet = 1,
            }
        }

        /// <summary>TaskSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskSQL
        {
            GetTaskWBSOrderInfo = 1,
        }

        /// <summary>TaskStatus values as the callers name them; spellings of one name are aliases. COMPLETED is a finished task's WBS_DETAILS.STATUS (4: CWorkBreakdownStructure.PasteTask/.CalculateCustomerWeightage/.GetNotification).</summary>
        public enum TaskStatus
        {
            COMPLETED = 4,
        }

        /// <summary>TaskStatusDefinition values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskStatusDefinition
        {
            NotStarted = 0, // CWorkBreakdownStructure.ProcessReviseTask (its only user) puts a revised task back to not started: WBS_DETAILS.STATUS 0, as Task.Status.NotStarted (first-commit CWorkBreakdownStructure.PasteTask/.GetNotification/.AssignWF)
            Plan = 2,
        }

        /// <summary>TaskStatusIds values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskStatusIds
        {
            CANCELLED = 1,
            COMPLETED = 4, // a finished task's STATUS, as first-commit CPersonalFolder and CWorkBreakdownStructure.CalculateScheduleDate compare it (TASK_STATUS 4)
        }

        /// <summary>TaskType values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaskType
        {
            FULL = 1,
        }

        /// <summary>TAT values as the callers name them; spellings of one name are aliases.</summary>
        public enum TAT
        {
        }

        /// <summary>TaxPayingEntity values as the callers name them; spellings of one name are aliases.</summary>
        public enum TaxPayingEntity
        {
            Consultant = 1,
        }

        /// <summary>TEAM_STATUS values as the callers name them; spellings of one name are aliases.</summary>
        public enum TEAM_STATUS
        {
            NEW = 0,
        }

        /// <summary>TeamMemberDetail values as the callers name them; spellings of one name are aliases.</summary>
        public enum TeamMemberDetail
        {
        }

        /// <summary>Teams values as the callers name them; spellings of one name are aliases.</summary>
        public enum Teams
        {
            PIPING = 1,
        }

        /// <summary>TechnicalSales values as the callers name them; spellings of one name are aliases.</summary>
        public enum TechnicalSales
        {
        }

        /// <summary>TelbeBexMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum TelbeBexMessage
        {
            INSUFFICIENT_INPUT_PARAMETERS = 5,
        }

        /// <summary>Template groups the enums below.</summary>
        public static class Template
        {
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                EditFailed = 1,
            }
        }

        /// <summary>TemplateModules values as the callers name them; spellings of one name are aliases.</summary>
        public enum TemplateModules
        {
            Transmittal = 1,
        }

        /// <summary>TemplateOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum TemplateOperation
        {
            MEETING = 1,
        }

        /// <summary>TemplateProperties values as the callers name them; spellings of one name are aliases.</summary>
        public enum TemplateProperties
        {
            DATE = 1,
        }

        /// <summary>TemplateProperyType_Enum values as the callers name them; spellings of one name are aliases.</summary>
        public enum TemplateProperyType_Enum
        {
            Calendar = 1,
            CheckBox = 2,
            MultipleChoices = 3,
        }

        /// <summary>Templates values as the callers name them; spellings of one name are aliases.</summary>
        public enum Templates
        {
            PayrollProcess = 1,
        }

        /// <summary>TemplateType values as the callers name them; spellings of one name are aliases.</summary>
        public enum TemplateType
        {
            Team = 1,
            TO = 2,
            User = 3,
        }

        /// <summary>TENDER values as the callers name them; spellings of one name are aliases.</summary>
        public enum TENDER
        {
            SelectTender = 1,
            SelectTenderAttachments = 2,
            SelectTenderBID = 3,
            SelectTenderBOQ = 4,
            SelectTenderBOQImages = 5,
            SelectTenderBOQRateSplitup = 6,
            SelectTenderHeader = 7,
            SelectTenderLocation = 8,
            SelectTenderSpecialisation = 9,
        }

        /// <summary>TenderAttachmentSourceType values as the callers name them; spellings of one name are aliases.</summary>
        public enum TenderAttachmentSourceType
        {
            Addenda = 1,
        }

        /// <summary>TenderBidDetailsProperties values as the callers name them; spellings of one name are aliases.</summary>
        public enum TenderBidDetailsProperties
        {
            ATTACHMENTS = 1,
            BID = 2,
            BID_SPLIT_UP = 3,
            BOM_ITEM_IMAGES = 4,
            HEADER = 5,
        }

        /// <summary>TenderBidProperty values as the callers name them; spellings of one name are aliases.</summary>
        public enum TenderBidProperty
        {
            ATTACHMENT = 1,
            BID = 2,
        }

        /// <summary>TenderCategory values as the callers name them; spellings of one name are aliases.</summary>
        public enum TenderCategory
        {
            ExportTenderSales = 1,
            Options = 2,
            PostClosing = 3,
            Procurring = 4,
            Selling = 5,
            SpotSales = 6,
        }

        /// <summary>TenderError values as the callers name them; spellings of one name are aliases.</summary>
        public enum TenderError
        {
            Bid_Revise_Not_Allowed = 1,
            // 2 is also CTender.ReviseBid's literal for a missing bid (its only user): a number of its own
            ExceptionOccured = 5,
            Tender_Not_Started = 3,
            VENDOR_NOT_FOUND = 4,
        }

        /// <summary>Tendering groups the enums below.</summary>
        public static class Tendering
        {
            /// <summary>RecommendationManadatory values as the callers name them; spellings of one name are aliases.</summary>
            public enum RecommendationManadatory
            {
                YES = 1,
            }
            /// <summary>The tender statuses (TENDER_DTL.TENDER_STATUS) that let a work order be made on a tender (CCost.ValidateCreateCommitment);
            /// APPROVED is Tender.TenderStatus.Approved, the rest lie apart from every status the tender entries write
            /// (Draft 1, the invited tender's 3, ... up to 30), which had made a draft tender pass as accepted.</summary>
            public enum Status
            {
                ACCEPTED = 31,
                APPROVED = Tender.TenderStatus.Approved,
                ENDORSED = 32,
                NEGOTIATED = 33,
                SENT_TO_CYNCRO = 34,
                SUBMITTED_FOR_APPROVAL = 35,
            }
        }

        /// <summary>TenderingMsg values as the callers name them; spellings of one name are aliases.</summary>
        public enum TenderingMsg
        {
            INVALID_TENDER = 1,
        }

        /// <summary>TenderMessageName values as the callers name them; spellings of one name are aliases.</summary>
        public enum TenderMessageName
        {
            Critical = 1,
            DescriptionRequiredBidAttachment = 2,
            InvalidAttachment = 3,
            InvalidBidAttachment = 4,
            InvalidParameter = 5,
            InvalidTender = 6,
            InvalidTenderBidSubmissionDate = 7,
            InvalidTenderBidSubmissionDateDelete = 8,
            InvalidTenderBidSubmissionDateEdit = 9,
            InvalidTenderStatusCanceled = 10,
        }

        /// <summary>TenderSQLName values as the callers name them; spellings of one name are aliases.</summary>
        public enum TenderSQLName
        {
            GetBidAttachmentsByAttachmentIds = 1,
            GetTenderStatusByTenderID = 2,
        }

        /// <summary>TenderStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum TenderStatus
        {
            /// <summary>A vendor's acceptance (AcceptTender); not the invited vendor's 1 (Tender.VendorStatus.Invited).</summary>
            Accepted = 17,
            AcceptedPendingBid = 2,
            BID_AWARDED = 3,
            BID_BUDGETED = 4,
            BidDetailsUpdated = 5,
            BID_OPENED = 6,
            BID_REOPENED = 7,
            BID_SUBMISSION = 8,
            BidSubmitted = 9,
            BID_VALIDITY = 10,
            CanceledBeforeClosingDate = 11,
            Closed = 13,
            ClosedNoContractIssued = 12,
            /// <summary>The current tender whose bids ReviseBid revises (CTender.ReviseBid): the tender open for bids, Published.</summary>
            CurrentTender_Disp = Published,
            Declined = 15,
            DeclinedPendingBid = 16,
            Draft = 1,
            LIVE = 18,
            Negotiation = 19,
            /// <summary>The tender open for bids, which ManageTenderAttachments takes addenda on: the published tender (RePublishTender writes it with the publisher, as PublishTender writes Published).</summary>
            Open = Published,
            PENDING = 21,
            PendingTender_Disp = 22,
            Published = 23,
            Reviewed = 24,
            Revised_Published = 25,
            SubmissionClosed = 26,
            TenderPublished = Published,
            VendorsAdded = 28,
        }

        /// <summary>TenderTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum TenderTypes
        {
            NORMAL = 1,
            OVERALL = 2,
        }

        /// <summary>TenderVendorStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum TenderVendorStatus
        {
            /// <summary>A vendor of the current tender that ReviseBid lets revise its bid (CTender.ReviseBid): one that submitted it (SubmitBid).</summary>
            CurrentTender_VEN = Tender.VendorStatus.Submitted,
            /// <summary>One whose bid is still pending: a vendor that accepted the invitation (AcceptTender).</summary>
            PendingTender_VEN = Tender.VendorStatus.Accepted,
        }

        /// <summary>TermConfiguration groups the enums below.</summary>
        public static class TermConfiguration
        {
            /// <summary>OriginSetting values as the callers name them; spellings of one name are aliases.</summary>
            public enum OriginSetting
            {
                Application = 1,
            }
        }

        /// <summary>time values as the callers name them; spellings of one name are aliases.</summary>
        public enum time
        {
        }

        /// <summary>TimeLogManagerQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum TimeLogManagerQueries
        {
            GetQuery_To_Get_MaxAcceptableHrs_For_the_day = 1,
            GetQuery_to_Get_Restrict_Info = 2,
            GetQuery_To_Get_Time_Sheet_Custom_property_1 = 3,
            GetQuery_To_Get_Time_Sheet_Custom_property_2 = 4,
        }

        /// <summary>TimerChargeOut values as the callers name them; spellings of one name are aliases.</summary>
        public enum TimerChargeOut
        {
            BookOnTask = 1,
            BookonTaskInstance = 2,
        }

        /// <summary>TimeRequest groups the enums below.</summary>
        public static class TimeRequest
        {
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
            }
        }

        /// <summary>TimeRequestMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum TimeRequestMessages
        {
            DeleteTimeRequest = 1,
            DeleteUserVerificationError = 2,
            InputStructureError = 3,
            UnknownException = 4,
            UserVerificationError = 5,
        }

        /// <summary>TimeRequestSqlSatements values as the callers name them; spellings of one name are aliases.</summary>
        public enum TimeRequestSqlSatements
        {
            CheckTimeEntryExist = 1,
            DeleteTimeRequest = 2,
            GetApproverTimeRequestSummary = 3,
            GetUserTimeRequestDetail = 4,
            GetUserTimeRequestSummary = 5,
        }

        /// <summary>TimeSheet groups the enums below.</summary>
        public static class TimeSheet
        {
            /// <summary>ConfigTimesheetParameter values as the callers name them; spellings of one name are aliases.</summary>
            public enum ConfigTimesheetParameter
            {
                DynamicViewFields = 1,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                Group = 1,
                OPERATION_LOG = 2,
                OperationLog = OPERATION_LOG,
                Request = TimeRequest,
                TimeRequest = 4,
                TimeSheet = 5,
                TimeSheetId = TimeSheet,
                TIME_SHEET_OPERATION_LOG = OPERATION_LOG,
            }
            /// <summary>MailObject values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailObject
            {
                COR_EMAIL = 1,
                TIMESHEET_EMAIL = 2,
            }
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                BUS_UNIT_SERVICE_MAIL = 1,
                COR_CLIENT = 2,
                COR_EMAIL = 3,
                COR_VENDOR = 4,
                TIMESHEET_EMAIL = 5,
                TIMESHEET_EMAIL_SEND = 6,
            }
            /// <summary>MessageId values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageId
            {
                CouldNotSaveTimesheetExp = 1,
                UpdateTimesheetTaskFailed = 2,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                ACTIVITY_MISMATCH = 1,
                CREATE_TIMESHEET_FAILED = 2,
                INVALID_INPUT = 3,
                InvalidOperationNotApproverForTL = 4,
                InvalidTimeLog = 5,
                InvalidTimeLogStatus = 6,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                Admin = 1,
                AdminTimeSheet = 2,
                ApproveOwnRights = 3,
                AuthorizeOverrideHeirarchy = 4,
                ManagerApproval = 5,
                ManageTimeSheetApprover = 6,
                RESOURCE = 7,
                SAVE_TIMESHEET_FOR_OTHERS = 8,
                Timesheet = 9,
                Timesheet_AdminApproval = 10,
                VIEW_ADMIN_SERVICES = 11,
            }
            /// <summary>SPId values as the callers name them; spellings of one name are aliases.</summary>
            public enum SPId
            {
                TaskIDFromTimeLog = 1,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                DeleteTimeSheet = 1,
                DeleteTimesheetTransactions = 2,
                GetActualCPSForTimeLogId = 3,
                GetDeletedTimelogs = 4,
                GetTimeLogDetails = 5,
                GetTimeLogsForApproval = 6,
                GetTimeLogTaskDetails = 7,
                GetTimeSheetDetails = 8,
            }
            /// <summary>SQLIds values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLIds
            {
                GET_TIMESHEET = 1,
                GET_TIMESHEET_FOR_PROGRESS_TASK = 2,
                UPDATE_TIMESHEET = 3,
                UPD_REMAININGTIMESHEETS_IN_GROUP = 4,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                Approve = Approved,
                Approved = 2,
                Booked = 12,
                Deleted = 17,
                FormalSignOff = 5,
                Generated = 6,
                IsApproved = Approved,
                NotSubmitted = Saved,
                PendingSupervisorApproval = 9,
                Rejected = 3,
                ReSubmit = 11,
                Save = Saved,
                Saved = 0,
                SendBack = 4,
                Submit = Submitted,
                Submitted = 1,
            }
            /// <summary>Timesheet_Workflow_Mode values as the callers name them; spellings of one name are aliases.</summary>
            public enum Timesheet_Workflow_Mode
            {
                eApproveOnSubmitAutomatically = 1,
                eImmediateApprovalAfterOnlySubmit = 2,
            }
            /// <summary>TimeSheetMessages values as the callers name them; spellings of one name are aliases.</summary>
            public enum TimeSheetMessages
            {
                EDITABLE_TIMESHEETS_ONLY = 201,
                SubmittedTimesheetEditDisabled = 202,
            }
            /// <summary>TimesheetProcesses values as the callers name them; spellings of one name are aliases.</summary>
            public enum TimesheetProcesses
            {
                GETTIMESHEET_WEEKLY_STATUS = 1,
            }
            /// <summary>TimeSheetStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum TimeSheetStatus
            {
                Approved = Status.Approved,
                Recorded = Status.Saved,
                Rejected = Status.Rejected,
                Rejected_Resubmit = Status.SendBack,
                Saved = Status.Saved,
                Submitted = Status.Submitted,
            }
            /// <summary>TimesheetSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum TimesheetSubOperations
            {
                PENDINGMAIL = 1,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                FormalSignOff = 1,
            }
        }

        /// <summary>Timesheet values as the callers name them; spellings of one name are aliases.</summary>
        public enum Timesheet
        {
            CHECK_ACTIVITY_PROJECT = 1,
            CHECK_DISCIPLINE_VALUE_PROJ = 2,
            CHECK_HOLIDAY_STATUS = 3,
            GET_COMPANY_SETTINGS = 4,
            GET_HOLIDAY_COUNT_OLDTIMELOG = 5,
            GET_PARENTID = 6,
            GET_TOTALOVERTIME_FORTIMELOG = 7,
            TASK_DURATION_VALIDATE = 8,
            V_GET_USER_RESOURCES = 9,
        }

        /// <summary>TimeSheetCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum TimeSheetCodes
        {
            ChkGrpBookForTLOrderLevel8247 = 1,
            ChkGrpBookForTLWbsTaskLevel8245 = 2,
            ChkResBookForTLOrderLevel8247 = 3,
            ChkResBookForTLWbsTaskLevel8245 = 4,
            ChkTimeSheetUserMappedInOEtOTOrRB = 5,
            ErrChkTimeSheet = 6,
            ErrOrderGroupBookingExceededLastBookingDate = 7,
            ErrOrderGrpBookingIdResIdisTaskId = 30189,
            ErrOrderGrpBookingIdString = 9,
            ErrOrderGrpBookingIdTaskId = 10,
            ErrOrderORTaskResourceBookingInsufficient = 11,
            ErrOrderResBookingIdResIdisTaskId = 12,
            ErrOrderResBookingIdString = 13,
            ErrOrderResBookingIdTaskId = 14,
            ErrOrderResourceBookingExceededLastBookingDate = 15,
            ErrOrderResourceBookingShouldNotBeBelow = 16,
            ErrTaskGroupBookingExceededLastBookingDate = 17,
            ErrTaskResourceBookingExceededLastBookingDate = 18,
            ErrWBSTaskGrpBookingIdResIdisTaskId = 19,
            ErrWBSTaskGrpBookingIdString = 20,
            ErrWBSTaskGrpBookingIdTaskId = 21,
            ErrWBSTaskResBookingIdString = 22,
            ErrWBSTaskResourceBookingIdResIdisTaskId = 23,
            ErrWBSTaskResourceBookingIdTaskId = 24,
            PProjectIdCodeCTimeSheetChkTimeSheetEntryData = 25,
        }

        /// <summary>TimeSheetConfig values as the callers name them; spellings of one name are aliases.</summary>
        public enum TimeSheetConfig
        {
            PERIOD = 1,
        }

        /// <summary>TimeSheetMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum TimeSheetMessage
        {
            DAILY_OVERTIME_CONFIG_HOURS_FULLLY_USED = 1,
            DAILY_OVERTIME_CONFIG_SESSIONS_FULLLY_USED = 2,
            MONTHLY_OVERTIME_CONFIG_HOURS_FULLLY_USED = 3,
            NO_OVERTIME_COLLECTION_IS_CONFIGURED = 4,
            NO_VALUES_TO_DELETE = 5,
            ORDER_NOT_SELECTED = 6,
            SUBMITTTED_BEYOND_PROJ_SUBMISSION_LIMIT = 7,
            WEEKLY_OVERTIME_CONFIG_HOURS_FULLLY_USED = 8,
        }

        /// <summary>TimeSheetMsg values as the callers name them; spellings of one name are aliases.</summary>
        public enum TimeSheetMsg
        {
            Add_Multi_Save_Restrictions = 1,
            Edit_Multi_Save_Restrictions = 2,
            ERROR = 3,
            Week_Left_InComplete = 4,
            Week_Month_Left_InComplete = 5,
            Week_Year_Left_InComplete = 6,
        }

        /// <summary>TimeSheetSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum TimeSheetSQL
        {
            FIND_IS_COMPLETED = 1,
        }

        /// <summary>TimesheetSQLBank values as the callers name them; spellings of one name are aliases.</summary>
        public enum TimesheetSQLBank
        {
            AuditTimeSheetMailTrigger = 1,
            CancelTimesheetDtl = 2,
            CancelTimesheetHeader = 3,
            GetTimesheetApproversDetails = 4,
            ValidateSubmittedTimeSheets = 5,
            ValidateTimesheetCancel = 6,
        }

        /// <summary>TimeSheetSQLCommand values as the callers name them; spellings of one name are aliases.</summary>
        public enum TimeSheetSQLCommand
        {
            DURATION_VALIDATION_WITH_CALENDAR_OVERTIME_CONFIG = 1,
            GET_CLIENTDATE_BASEDON_TIMEZONE = 2,
            GET_TIMEZONE_INFO_BY_ORDER_ID = 3,
            IS_OVERTIME_LOG_ONLY = 4,
            LAST_TIMESHEET_LOCKED_BEYOND_PROJECT_SUBMISSION_THRESHOLD = 5,
            VALIDATE_TIMELOG_BASED_PROJECT_LOCKING = 6,
        }

        /// <summary>TimeSheetStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum TimeSheetStatus
        {
            Approved = (int)TRLRequestStatus.Approved,
            Pending = Approved,
            Rejected = (int)TRLRequestStatus.Rejected,
            Withdrawn = (int)TRLRequestStatus.Cancelled,
        }

        /// <summary>TM_Status values as the callers name them; spellings of one name are aliases.</summary>
        public enum TM_Status
        {
            CANCELLED = 1,
            LOCKED = 2,
            LOST = 3,
            NOT_YET_WON = 4,
        }

        /// <summary>TMValidations values as the callers name them; spellings of one name are aliases.</summary>
        public enum TMValidations
        {
            Generate_Password_Config_Not_Defined = 1,
        }

        /// <summary>TND_Apps values as the callers name them; spellings of one name are aliases.</summary>
        public enum TND_Apps
        {
            TENDER_DTL = 1,
        }

        /// <summary>TND_Fields values as the callers name them; spellings of one name are aliases.</summary>
        public enum TND_Fields
        {
            TASK_ID = 1,
        }

        /// <summary>TokenType values as the callers name them; spellings of one name are aliases.</summary>
        public enum TokenType
        {
            PERSON = 1,
        }

        /// <summary>Tooling values as the callers name them; spellings of one name are aliases.</summary>
        public enum Tooling
        {
            GetToolEquipmentDetails = 1,
        }

        /// <summary>Tools values as the callers name them; spellings of one name are aliases.</summary>
        public enum Tools
        {
            RMSG = 1,
        }

        /// <summary>ToRCCMailMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum ToRCCMailMode
        {
            Bcc = 2, // MAIL_MODE 0 To, 1 Cc, 2 Bcc (CMail.NotifyJointMeasurementSheet, .NotifyIssue)
            Cc = 1,
            To = 0,
        }

        /// <summary>TraceLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum TraceLevel
        {
            WRENCH_CALL_EXTERNAL_SIDE = 1,
        }

        /// <summary>TransactionMain values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransactionMain
        {
            DOC_NO = 1,
            DUE_DATE = 2,
        }

        /// <summary>TransCategory values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransCategory
        {
            Expense = 1,
        }

        /// <summary>TransCategorySYN values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransCategorySYN
        {
            INWARD = 1,
            TRANSMITTAL = 2,
        }

        /// <summary>TransmittalAttachment groups the enums below.</summary>
        public static class TransmittalAttachment
        {
            /// <summary>Fields values as the callers name them; spellings of one name are aliases.</summary>
            public enum Fields
            {
                FILE_ID = 1,
            }
            /// <summary>Tables values as the callers name them; spellings of one name are aliases.</summary>
            public enum Tables
            {
                TRANSMITTAL_ATTACHMENT = 1,
            }
        }

        /// <summary>TransmittalCategory values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransmittalCategory
        {
            Multiple = 1,
        }

        /// <summary>TransmittalDocument groups the enums below.</summary>
        public static class TransmittalDocument
        {
            /// <summary>TransmitOldRevision values as the callers name them; spellings of one name are aliases.</summary>
            public enum TransmitOldRevision
            {
                // ValidateUpdateTransmittal (CTransmittal.ValidateUpdateTransmittal) reads these as a document's IS_OLD_REVISION (0 current, 1 older, as
                // CreateTransmittal selects them) and as TRANSMIT_OLD_REVISION, which CreateTransmittal writes 0/1/2 (2 both, its literal).
                ActualRevisionOnly = 0,
                BothActualAndOldRevision = 2,
                OldRevisionOnly = 1,
            }
        }

        /// <summary>TransmittalDocumentRoutingStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransmittalDocumentRoutingStatus
        {
            /// <summary>A transmittal queue entry taken onto a transmittal (AttachTransmittalDocs); apart from the open
            /// state 1 (Queues.CheckIn, TransmittalStatus.PENDING, Transmittal.ObjectStatus.Active) that its writers give it.</summary>
            eAttached = 2,
        }

        /// <summary>TransmittalMaster values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransmittalMaster
        {
            ORDER_ID = 1,
        }

        /// <summary>TransmittalMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransmittalMessages
        {
            ERR_INVALID_INPUT = 1,
            ERR_PROCESS = 2,
            TR_M001_IN_FUN_VALIDATE_ATTACH_TRANS_DOCS = 3,
            TR_M002_PASSING_EMPTY_INPUT_DETAILS = 4,
            TR_M002_USER_NOT_ACTIVE_ON_WF = 5,
            TR_M003_DOCUMENTS_NOT_IN_APPROVED_LIST = 6,
            TR_M004_WF_NOT_COMPLETED = 7,
            TR_M005_DOCUMENT_ALREADY_TRANSMITTED = 8,
            TR_M006_ESG_PENDING = 9,
            TR_M007_CONTAINS_BOTH_NON_WF_DOC = 10,
            TR_M011_NO_OF_MATERIAL_SPECIFICATION_DO_NOT_MATCH = 11,
            TR_M016_DUPLICATE_ADD_DOCUMENTS = 12,
            TR_M017_PROJECT_MISMATCH = 13,
            TR_M020_SIGN_OFF_STAGE_NOT_PERFORMED = 14,
            TR_M023_REVIEW_STAGE_NOT_PERFORMED = 15,
            TR_M024_FIRM_SUPERSEDE_MUST_BE_PERFORMED = 16,
            TR_M025_FIRM_SUPERSEDE_NOT_DONE = 17,
            TR_M026_NO_RECORDS_FOUND = 18,
        }

        /// <summary>TransmittalOrigin values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransmittalOrigin
        {
            External = 1,
        }

        /// <summary>TransmittalQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransmittalQueries
        {
            entryExistenceNDetailsQuery = 1,
            getNextSLNOQuery = 2,
            getPreviousTransQueueInfoQuery = 3,
            isDocAlreadyExistsTRNSMDocDetQuery = 4,
            resolveTransDocumentsQuery = 5,
            transQueueStatusUpdationQuery = 6,
        }

        /// <summary>TransmittalsMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransmittalsMessages
        {
            ERROR_IN_NOTIFICATIONS = 1,
        }

        /// <summary>TransmittalsSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransmittalsSQL
        {
            GET_TRANSMITTALMAILTEMPLATETABLEDATA = 1,
        }

        /// <summary>TransmittalStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransmittalStatus
        {
            /// <summary>A transmittal under concurrence, at which ValidateDetachTransmittalDocs lets any user detach; no entry here
            /// writes it. Not 1, the TRANS_STATUS Release writes (Transmittal.Status.RELEASED): a released transmittal read as one under concurrence.</summary>
            Concurrence = 3,
            GeneratedSNo = 0,
            /// <summary>An open transmittal queue entry (TRANS_QUEUE.STATUS) as ManageTransmitalQueue writes it: the state
            /// CWorkflow.ProcessRoute writes as Transmittal.ObjectStatus.Active and DetachTransmittalDocs restores as Queues.CheckIn.</summary>
            PENDING = (int)Queues.CheckIn,
        }

        /// <summary>TransmittalStatusType values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransmittalStatusType
        {
            DRAFT = 0, // CTransmittal.ValidateTransmittalProperties (its only user) reads it as not yet released: CreateTransmittal writes 0, Release the literal 1 (CTransmittal.Release)
        }

        /// <summary>TransmittalSts values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransmittalSts
        {
            CREATEDOPEN = 0,
        }

        /// <summary>TransmittalType values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransmittalType
        {
            Normal = 1,
        }

        /// <summary>TransSettings values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransSettings
        {
            QUERY_GET_TRANSMITTAL_TYPE = 1,
        }

        /// <summary>TrdReqApprovalOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum TrdReqApprovalOperations
        {
            REJECTED = 1,
        }

        /// <summary>TrdReqApprovalStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum TrdReqApprovalStatus
        {
            REJECTED = (int)TRLRequestStatus.Rejected,
        }

        /// <summary>TriggerRecurringType values as the callers name them; spellings of one name are aliases.</summary>
        public enum TriggerRecurringType
        {
            ANY_TIME = 1,
            ONLY_IN_ACTIVE = 2,
        }

        /// <summary>TRLAttributeType values as the callers name them; spellings of one name are aliases.</summary>
        public enum TRLAttributeType
        {
            Manual = 1,
            RemoteLogin = 2,
        }

        /// <summary>
        /// Status of a time request (TSHT_REQUEST.STATUS) as the first commit's literals give it: new or edited 1 (Create/UpdateTimeRequest),
        /// submitted 2 (submitTimeRequest), routed back to its requester 3 (ReviewTimeRequest), approved by its reviewer and so waiting at
        /// its approver 4 (ReviewTimeRequest marks it approved; ApproveTimeRequest checks approver rights at 4), cancelled 5 (refused by
        /// ApproveTimeRequest with 1). TimeSheetStatus, WRTimeStatus, TrdReqApprovalStatus and States name the same values.
        /// </summary>
        public enum TRLRequestStatus
        {
            Approved = 4,
            Cancelled = 5,
            Rejected = 3,
        }

        /// <summary>TrueFalse values as the callers name them; spellings of one name are aliases.</summary>
        public enum TrueFalse
        {
            True = 1,
        }

        /// <summary>TSHEET values as the callers name them; spellings of one name are aliases.</summary>
        public enum TSHEET
        {
            ADMIN_TS_LIST = 1,
            ADMIN_TS_LIST_USERGRP_CNDN = 2,
            FIELDS_NOT_INITIALISED = 3,
            METHOD_FAILED = 4,
            PREV_MONTH_TS_MUST = 5,
            PREV_WEEK_TS_MUST = 6,
            PREV_WEEK_YEAR_TS_MUST = 7,
            SCR_ADMINISTER_TIMESHEET = 8,
            SCR_CHECK_LOCK_MONTH = 9,
            SCR_CHECK_LOCK_SQL = 10,
            SCR_CHECK_LOCK_WEEK_MONTH = 11,
            SCR_CHECK_LOCK_WEEK_YEAR = 12,
            SCR_GET_MAX_WEEK = 13,
            SCR_GET_WEEK_DETAILS = 14,
            SCR_GLOBAL_VAL = 15,
        }

        /// <summary>TSHEETOBJ values as the callers name them; spellings of one name are aliases.</summary>
        public enum TSHEETOBJ
        {
            METHOD_FAILED = 1,
        }

        /// <summary>TTAMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum TTAMessages
        {
            MANDATORY_PARAMETERS_MISSING = 1,
            RUN_TIME_EXCEPTION = 2,
        }

        /// <summary>TxnObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum TxnObjectTypes
        {
            // CChecklist.TriggerChecklist reads a rule of OBJECT_TYPE 0 as a document's, and CChecklist.ValidateManageManualChecklistAssignment an assignment of type 0 as a document's.
            IDOC = 0,
            // ProcessCheckList hands TriggerChecklist a task as 1 (CWorkBreakdownStructure.PasteTask).
            TASK = 1,
        }

        /// <summary>TYPE values as the callers name them; spellings of one name are aliases.</summary>
        public enum TYPE
        {
            ORDER = 1,
            STATUS = 2,
        }

        /// <summary>TypeMailOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum TypeMailOperations
        {
            NEW = 0, // the templates ValidateUpdateTypeMaster checks (OPERATION_ID 0) are the ones UpdateTypeMaster writes
            NEW_TASK = 2,
        }

        /// <summary>TypeMaster values as the callers name them; spellings of one name are aliases.</summary>
        public enum TypeMaster
        {
            ErrorInValidateType = 3101,
            ErrorInValidateTypeInConfigurationMaster = 3102,
            GetTypeCategory = 3,
            GetTypeMaprDetails = 4,
            GetTypeMasterDetails = 5,
            GetTypeMasterList = 6,
            Other = 7,
            ValidateTypeInConfigurationMaster = 8,
        }
    }
}
