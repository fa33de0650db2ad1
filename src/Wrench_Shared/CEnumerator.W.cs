using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>WaferMovementQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum WaferMovementQueries
        {
            GetAlertDetails = 1,
        }

        /// <summary>WAFileManager values as the callers name them; spellings of one name are aliases.</summary>
        public enum WAFileManager
        {
        }

        /// <summary>WarningLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum WarningLevel
        {
            Level1 = 1,
        }

        /// <summary>Wbs values as the callers name them; spellings of one name are aliases.</summary>
        public enum Wbs
        {
            GET_CUSTOM_PROPERTY_BY_TASK = 1,
            GET_LATEST_WBS_TASK_VERSION_DETAILS = 2,
            WBS_NORECORD_RULE = 3,
            WBS_NORECORD_TASK = 4,
            WBS_NORECORD_VALUE = 5,
        }

        /// <summary>WBS groups the enums below and the numbers callers read from it directly.</summary>
        public static class WBS
        {
            public const int CANNOT_DELETE_TASK_RULE = 30;
            public const int CHECK_GENO_KEY_FOR_PROJECT = 2;
            public const int GET_GETVARIANCERULE_SUBTASK_COUNT = 3;
            public const int GET_IS_RULE_SET_EXIST = 4;
            public const int GET_RULEINFO_DETAILS_INWBS = 5;
            public const int GET_TASK_DETAIL = 6;
            public const int GET_TASK_STATUSTYPE_TASK_ID = 7;
            public const int GET_WBS_DETAILS = 8;
            public const int INCONSISTENT_INPUT = 9;
            public const int INVALID_RULE_SET_TO_PROCESS = 10;
            public const int INVALID_RULE_TO_PROCESS = 11;
            public const int UPDATE_ACT_TASK_BASED_ON_SUB_TASK = 30013;
            public const int UPDATE_CAL_WBSACTION_RESOURCE = 13;
            public const int UPDATE_CAL_WBSACTION_SUBRESOURCE = 14;
            public const int UPDATE_CAL_WBSACTION_VIOLATION = 15;
            public const int UPDATE_CAL_WBSACTION_VIOLATION_BY_RULE_SET = 16;
            public const int UPDATE_CAL_WBSRESOURCE_BY_RULE_SET = 17;
            public const int UPDATE_CAL_WBSRESOURCE_RESOURCE = 18;
            public const int UPDATE_CAL_WBSRESOURCE_SUBRESOURCE = 19;
            public const int UPDATE_ESSENTIAL_ACTION_STATUS_BY_TASK_ID_RULE_ID = 20;
            public const int UPDATE_ESSENTIAL_ACTION_STATUS_BY_TASK_ID_RULESET_ID = 21;
            public const int UPDATE_PROPAGATE_RULE_BY_TASK_REVNO = 22;
            public const int UPDATE_PROPAGATE_RULE_BY_TASK_RULE = 23;
            public const int UPDATE_PROPAGATE_RULE_BY_TASK_RULE_SET = 24;
            public const int UPDATE_TASK_RULE_DETAIL = 25;
            public const int UPDATE_TASK_RULE_SET_DETAIL = 26;
            public const int UPDATE_TASK_RULE_SET_DETAIL_SINGLE_RULE = 27;
            public const int WBS_VIEW_CAPTION_ALL_LEVELS = 28;
            public const int WBS_VIEW_CAPTION_LEVEL_WISE = 29;
            /// <summary>ID values as the callers name them; spellings of one name are aliases.</summary>
            public enum ID
            {
                GetUnProcessedTaskIDByTaskDocId = 1,
            }
            /// <summary>ObjectLinkType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectLinkType
            {
                In = 1,
                Out = 2,
            }
            /// <summary>ObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectType
            {
                ROUTING = 1,
            }
            /// <summary>SQL_Statement values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL_Statement
            {
                GetTaskDetails = 1,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                // A WBS that CompleteWBS closed (WBSStatus.CLOSED); a new WBS is 1.
                CLOSED = (int)WBSStatus.CLOSED,
                Completed = 2,
            }
            /// <summary>Task values as the callers name them; spellings of one name are aliases.</summary>
            public enum Task
            {
                AssemblyMayNotParent = 1,
            }
        }

        /// <summary>WBS_ACTION_STATUS values as the callers name them: UpdateSummaryTaskStatus (CWorkBreakdownStructure.RemoveTaskRule) reads the child tasks'
        /// WBS_DETAILS.STATUS under them and writes one on their summary task, so they are the task statuses (they were 1-5 by the alphabet:
        /// a completed child, 4, read as not applicable, a closed one, 3, as in progress, and a summary task was written scheduled or closed).</summary>
        public enum WBS_ACTION_STATUS
        {
            COMPLETED = (int)Task.Status.Completed,
            HOLD = (int)Task.Status.OnHold,
            INPROGRESS = (int)Task.Status.INPROGRESS,
            /// <summary>No code writes a task status of not applicable: kept apart from the others.</summary>
            NOT_APPLICABLE = -2,
            NOT_STARTED = (int)Task.Status.NotStarted,
        }

        /// <summary>WBS_DETAILS_mapper values as the callers name them; spellings of one name are aliases.</summary>
        public enum WBS_DETAILS_mapper
        {
            IS_SUMMARY = 1,
            TASK_ID = 2,
        }

        /// <summary>Wbs_ProgressType values as the callers name them; spellings of one name are aliases.</summary>
        public enum Wbs_ProgressType
        {
            StageGate = 1,
            Standard = 2,
            Value = 3,
        }

        /// <summary>Wbs_RuleType values as the callers name them; spellings of one name are aliases.</summary>
        public enum Wbs_RuleType
        {
            Rule = 1,
        }

        /// <summary>WBS_SQLId values as the callers name them; spellings of one name are aliases.</summary>
        public enum WBS_SQLId
        {
            GetProjectOrdersForResources = 1,
        }

        /// <summary>WBSDetails values as the callers name them; spellings of one name are aliases.</summary>
        public enum WBSDetails
        {
            TASK_NAME = 1,
        }

        /// <summary>WBSGeneralFields values as the callers name them; spellings of one name are aliases.</summary>
        public enum WBSGeneralFields
        {
            OBJECT_ID = 1,
        }

        /// <summary>WBSLevelDisplay values as the callers name them; spellings of one name are aliases.</summary>
        public enum WBSLevelDisplay
        {
            COMBO_ONLY = 1,
            SUMMARISED_CODE = 2,
        }

        /// <summary>WBSLevelDisplayStyle values as the callers name them; spellings of one name are aliases.</summary>
        public enum WBSLevelDisplayStyle
        {
            AllLevels = 1,
            Alphabetic = 2,
            chinese = 3,
            CurrentLevel = 4,
            english = 5,
            Numeric = 6,
            PrefixedZerostoALL = 7,
            PrefixedZerostoParent = 8,
            WBS_NAME_WBS = 9,
            WBS_WBS_NAME = 10,
        }

        /// <summary>WbsLevelDisplayStyles values as the callers name them; spellings of one name are aliases.</summary>
        public enum WbsLevelDisplayStyles
        {
            AllLevels = 1,
            LevelWise = 2,
        }

        /// <summary>WBSMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum WBSMessages
        {
            DSHDRCNT = 1,
            DSNULL = 2,
            FAILED_TO_GET_OBJECT_DATA = 3,
            GENERAL_EXCEPTION = 4,
            INVALID_WBS = 5,
            INVALID_WBS_NO = 6,
            MSG_TASK_NOT_FOUND = 7,
            OBJECT_ID_NOT_SPECIFIED = 8,
            VALDTCRTTASK = 9,
        }

        /// <summary>WBSMetrics groups the enums below.</summary>
        public static class WBSMetrics
        {
            /// <summary>TableKey values as the callers name them; spellings of one name are aliases.</summary>
            public static class TableKey
            {
                public const string TASK_ID = "TASK_ID";
            }
        }

        /// <summary>WBSMgmtEchartsSqlKey values as the callers name them; spellings of one name are aliases.</summary>
        public enum WBSMgmtEchartsSqlKey
        {
            GETCOUNTOFTASKBASEDONIDS = 1,
            GETCOUNTOFTASKBASEDONNCRHEADERS = 2,
        }

        /// <summary>WbsQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum WbsQueries
        {
            GetWbsLevelCodeDisplay = 1,
            GetWbsLevelDescDisplay = 2,
        }

        /// <summary>WBSSCHMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum WBSSCHMessages
        {
            UPDATE_ENTITY_FAILED = 1,
        }

        /// <summary>WBSSql values as the callers name them; spellings of one name are aliases.</summary>
        public enum WBSSql
        {
            GetTaskCompleteDetails = 1,
        }

        /// <summary>WBSSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum WBSSQL
        {
            WBS_INFO = 1,
        }

        /// <summary>WBSSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum WBSSQLs
        {
            CHANGE_WIP_ENTITY_TO_PENDING = 1,
            GET_ACT_START_FINISH_DATE = 2,
            GET_CHILD_OBJECTS_BY_PARENT = 3,
            GET_MIN_MAX_ACT_START_FINISH_DATE = 4,
            GET_OBJECT_DETAILS_BY_ID = 5,
            GET_PERCENTAGE_COMPLETE = 6,
            GET_WF_TASK_WBS_DATA = 7,
            GET_WIP_COUNT = 8,
            UPDATE_ACT_START_RELATED_TASKS = 9,
            UPDATE_ALL_ACT_START_FINISH_RELATED_TASKS = 10,
            UPDATE_ALL_RELATED_TASKS = 11,
            UPDATE_EMPTY_POA_ACT_START_FINISH = 12,
            UPDATE_RELATED_TASKS = 13,
            WBS_HEADER_UPD_APPROVED_BY_ON = 14,
            WF_TASK_ALL_BASELINED = 15,
            GetWBSDetailsOnTaskRedirect = 16,
        }

        /// <summary>WBSStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum WBSStatus
        {
            // CompleteWBS writes CLOSED; ReopenWBS reopens a WBS in that state (CProjects.CompleteProject reads 2 as a completed WBS).
            Approved = CLOSED,
            CLOSED = 2,
        }

        /// <summary>WBSType values as the callers name them; spellings of one name are aliases.</summary>
        public enum WBSType
        {
            // A gate rule set (ProcessTaskRule) is a disposition rule set as ManageRuleSet stores RULE_SET_TYPE.
            GATE = (int)ProgressValueType.DISPOSITION,
        }

        /// <summary>WebLinkOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum WebLinkOperation
        {
            VendorRegistrationViewPrequlificationDetails = 1,
        }

        /// <summary>WeekType values as the callers name them; spellings of one name are aliases.</summary>
        public enum WeekType
        {
            DefinedWeeks = 1,
            DividedWeek = 2,
        }

        /// <summary>WF groups the enums below.</summary>
        public static class WF
        {
            /// <summary>SpecialProcess values as the callers name them; spellings of one name are aliases.</summary>
            public enum SpecialProcess
            {
                RebuildWBSInfo = 1,
            }
        }

        /// <summary>WF_MsgId values as the callers name them; spellings of one name are aliases.</summary>
        public enum WF_MsgId
        {
            API_RoutingDetailsNotFound = 1,
            DataCorrupt = 2,
            Exception = 3,
            ForwardPurPose = 4,
            HoldUntilDtInvalidInput = 5,
            Resource_IncorrectPlanDate = 6,
            Run_InvalidProcess = 7,
            Run_NotInProcess = 8,
            Run_ObjectInvalid = 9,
            Run_ObjectInvalidState = 10,
            Run_ObjectNotFound = 11,
            Stage_AlreadyOnHold = 12,
            User_CantForward_ObjectInFlow = 13,
            User_CantForwardSelf = 14,
        }

        /// <summary>WF_ORIGIN values as the callers name them; spellings of one name are aliases.</summary>
        public enum WF_ORIGIN
        {
            ERP = 1,
        }

        /// <summary>WF_Routing values as the callers name them; spellings of one name are aliases.</summary>
        public enum WF_Routing
        {
            Start = 1,
        }

        /// <summary>WF_SQLId values as the callers name them; spellings of one name are aliases.</summary>
        public enum WF_SQLId
        {
            GETOBJECTDETAILSFORRUN = 1,
        }

        /// <summary>WFAction values as the callers name them; spellings of one name are aliases.</summary>
        public enum WFAction
        {
            Create = 1,
        }

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int WFId = 1;

        /// <summary>WFInvolvementType values as the callers name them; spellings of one name are aliases.</summary>
        public enum WFInvolvementType
        {
            CC = USER_TYPE.INDIVIDUAL,
            Resource = USER_TYPE.ALL,
        }

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int WFMasterLinkId = 9;

        /// <summary>WFMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum WFMessages
        {
            // 1 is the exception text CWorkBreakdownStructure.WBSScheduleAndBaseline also asks of WBS: this one takes a number of its own.
            NO_WF_PARTICIPATION = 7,
        }

        /// <summary>WFObjectType values as the callers name them; spellings of one name are aliases.</summary>
        public enum WFObjectType
        {
            // GetControlSettings reads a genealogy level's settings as object type 10 (Objects.GENEALOGY).
            GENO_KEY = (int)Objects.GENEALOGY,
        }

        /// <summary>WFObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum WFObjectTypes
        {
            AppStatus = 1,
            IntrStatus = 2,
            Lifecycle = 3,
            TaskAssocDocument = 4,
            TaskAttachDocument = 5,
            TaskLinkDocument = 6,
            TaskReviewDocument = 7,
            Tasks = 8,
            WFTeam = 9,
        }

        /// <summary>WfStages values as the callers name them; spellings of one name are aliases.</summary>
        public enum WfStages
        {
            // submitTimeRequest sends a request to its approvers at stage 2 of team 1; rejected there, it goes back over the link 2->1 to its requester's stage 1.
            MIDDLE_APPROVAL = 2,
            MIDDLE_REJECT = 1,
            REVIEWER_REJECT = 3,
        }

        /// <summary>WFStagesType values as the callers name them; spellings of one name are aliases.</summary>
        public enum WFStagesType
        {
            AutoApprove = 1,
        }

        /// <summary>WFSTDSTG values as the callers name them; spellings of one name are aliases.</summary>
        public enum WFSTDSTG
        {
            STAGE_TYPE = 1,
        }

        /// <summary>WFSTGRES values as the callers name them; spellings of one name are aliases.</summary>
        public enum WFSTGRES
        {
            SEQUENCE = 1,
        }

        /// <summary>WFTEAM values as the callers name them; spellings of one name are aliases.</summary>
        public enum WFTEAM
        {
            WF_TEAM_ID = 1,
        }

        /// <summary>WfTeamEnum values as the callers name them; spellings of one name are aliases.</summary>
        public enum WfTeamEnum
        {
            STD_QUARITO = 1,
        }

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int WFTeamId = 8;

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int WFTeamLinkId = 7;

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int WFTeamNameUniue = 6;

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int wfTeamResInvalidCalendar = 5;

        /// <summary>Window values as the callers name them; spellings of one name are aliases.</summary>
        public enum Window
        {
        }

        /// <summary>Windows_Affect_Action values as the callers name them; spellings of one name are aliases.</summary>
        public enum Windows_Affect_Action
        {
            CHECK_DOC_IN = 1,
        }

        /// <summary>WIPObject groups the enums below.</summary>
        public static class WIPObject
        {
            /// <summary>WIPStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum WIPStatus
            {
                UnReleased = 1,
            }
        }

        /// <summary>WMail values as the callers name them; spellings of one name are aliases.</summary>
        public enum WMail
        {
        }

        /// <summary>WorkBreakdownDataPoint values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkBreakdownDataPoint
        {
            PERCENTAGE = 1,
            VALUE_DRAVIDIAN = 2,
        }

        /// <summary>WorkBreakdownSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkBreakdownSQL
        {
            GET_ADD_SETTING_VAL_TO_RULES_SQL = 1,
            GET_ALL_RELEASED_REV_WBS_DETAILS_RANGE_WISE = 2,
            GET_ALL_WBS_DETAILS_RANGE_WISE = 3,
            GET_REMOVE_SETTING_ITEM_FROM_RULES_SETTING_SQL = 4,
            GET_UPDATE_TO_RULES_SQL = 5,
            GET_WBS_DETAILS_BY_TASK_ID = 6,
            GET_WBS_STYLE_PARENT_ZERO_PREFIXED = 7,
            GET_WBS_STYLE_ZERO_PREFIXED = 8,
        }

        /// <summary>WorkBreakDownStructure groups the enums below and the numbers callers read from it directly.</summary>
        public static class WorkBreakDownStructure
        {
            public const int CANT_GET_WBS_REV_NO = 1;
            public const int CANT_UPDATE = 2;
            public const int CANT_UPDATE_WBS_PROGRESS = 3;
            public const int CheckForTaskBeingUsed = 4;
            public const int GET_TASK_REPORTS_TABLE = 5;
            public const int GET_TASKS_FOR_WBS = 6;
            public const int GET_WBS_0 = 7;
            public const int GET_WBS_REV_HEADER = 8;
            public const int GET_WBS_REVISION_DETAILS = 9;
            public const string INPUT_BETA_DISTRIBUTION_DTL = "INPUT_BETA_DISTRIBUTION_DTL";
            public const string INPUT_MAIN = "INPUT_MAIN";
            public const string INPUT_OBJECT_DTL = "INPUT_OBJECT_DTL";
            public const string OBJECT_ID = "OBJECT_ID";
            public const string OBJECT_TYPE = "OBJECT_TYPE";
            public const string ORDER_ID = "ORDER_ID";
            public const string PROCESS_ID = "PROCESS_ID";
            public const string REFRESH_COMPLEATION_PERCENTAGE = "REFRESH_COMPLEATION_PERCENTAGE";
            public const string REFRESH_CRITERIA = "REFRESH_CRITERIA";
            public const string REFRESH_FORECAST_FINISH_DATE = "REFRESH_FORECAST_FINISH_DATE";
            public const string REFRESH_PLAN_FINISH_DATE = "REFRESH_PLAN_FINISH_DATE";
            public const string REFRESH_WBS_PERCENTAGE = "REFRESH_WBS_PERCENTAGE";
            public const string TASK_NAME = "TASK_NAME";
            public const int UPDATE_ACTUAL_COMPLETION_PERCENTAGE = 23;
            public const int UPDATE_FORECAST_COMPLETION_PERCENTAGE = 24;
            public const int UPDATE_LATE_COMPLETION_PERCENTAGE = 25;
            public const int UPDATE_PLANNED_COMPLETION_PERCENTAGE = 26;
            public const int UPDATE_PLANNED_EARLY_COMPLETION_PERCENTAGE = 27;
            public const int UPDATE_SCHEDULE_VIOLATION = 28;
            public const int UPDATE_WBS = 29;
            public const string WBS_HEADER = "WBS_HEADER";
            public const string WBS_ID = "WBS_ID";
            /// <summary>Distribution values as the callers name them; spellings of one name are aliases.</summary>
            public enum Distribution
            {
                // A booking's DISTRIBUTION_INTERVAL, which BetaDistributeResDetails passes on as Task.BetaTimeInterval.
                Monthly = 1,
                Weekly = 0,
            }
            /// <summary>TaskType values as the callers name them; spellings of one name are aliases.</summary>
            public enum TaskType
            {
                Milestone = 1,
                Summary = 2,
            }
        }

        /// <summary>WorkBreakdownStructure groups the enums below and the numbers callers read from it directly.</summary>
        public static class WorkBreakdownStructure
        {
            public const int GetInjectionWBSTask = 30014;
            public const int GetOrderSecurityDetails = 30015;
            public const int GetOrderWBSTask = 30016;
            public const int GetRelationshipDetails = 4;
            public const int GetTasksbyId = 5;
            public const int GetWBSDetails = 9;
            public const int GetWIPObjects = 7;
            public const int GetWIPObjectsForTask = 8;
            /// <summary>AddlnPropertyType values as the callers name them; spellings of one name are aliases.</summary>
            public enum AddlnPropertyType
            {
                CUST = 1,
            }
            /// <summary>BetaDistributionType values as the callers name them; spellings of one name are aliases.</summary>
            public enum BetaDistributionType
            {
                Logarithmic = 1,
                Normal = 2,
            }
            /// <summary>BetaInterval values as the callers name them; spellings of one name are aliases.</summary>
            public enum BetaInterval
            {
                Daily = 1,
                // A task's BETA_INTERVAL numbers a week 0 (Task.BetaTimeInterval.WEEK), as ValidateUpdateTask reads it here.
                Weekly = 0,
            }
            /// <summary>CheckInRequired values as the callers name them; spellings of one name are aliases.</summary>
            public enum CheckInRequired
            {
                YES = 1,
            }
            /// <summary>EditActual values as the callers name them; spellings of one name are aliases.</summary>
            public enum EditActual
            {
                /// <summary>WBS_DETAILS.EDIT_ACTUAL as CompleteTask and ValidateCompleteTask read it (1: a summary task whose actuals are edited by hand); they were 1 and 2.</summary>
                NO = 0,
                YES = 1,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                Baseline = 1,
                BASELINE_ID = Baseline,
                EventLogId = 3,
                EventLogVerId = 4,
                GroupActualId = 5,
                // The spread rows of task bookings (CWorkBreakdownStructure.ManageResourceloadingBulk) take the WBS resource distribution counter.
                GroupDistributionID = ResourceDistributionId,
                // The role actual durations of a task (CWorkBreakdownStructure.ManageRoleActualDuration) are the rows of WBS_TASK_GROUP_ACTUAL.
                ID_ROLE_ACTUAL = GroupActualId,
                NOTIFICATION_GENO_ID = WBSTaskGenoNotificationId,
                NotificationID = 9,
                OperationLog = 10,
                OrderID = 11,
                RelatedFileId = 12,
                ResourceActualId = 13,
                ResourceBookingId = 14,
                ResourceDistributionId = 15,
                TASK_EVENT_LOG = EventLogId,
                TASK_EVENT_LOG_HISTORY = EventLogVerId,
                TASK_RULE_ID = WBSTaskRuleId,
                WBS = 19,
                WBS_OPERATION_LOG = OperationLog,
                WBS_OPERATION_LOG_ID = OperationLog,
                WBSTask = 22,
                WBSTaskGenoNotificationId = 23,
                WBSTaskGroupId = 24,
                WBS_TASK_ID = WBSTask,
                WBSTaskRuleId = 26,
                WBSTaskRuleNotificationId = 27,
                // The key role and resource bookings of tasks share (CWorkBreakdownStructure.ManageResourceLoading): the WBS resource booking counter.
                WTSTTaskId = ResourceBookingId,
                TaskId = WBSTask,
                TaskRuleId = WBSTaskRuleId,
            }
            /// <summary>IsScheduleIndicatorEditing values as the callers name them; spellings of one name are aliases.</summary>
            public enum IsScheduleIndicatorEditing
            {
                Yes = 1,
            }
            /// <summary>IsSummary values as the callers name them; spellings of one name are aliases.</summary>
            public enum IsSummary
            {
                /// <summary>WBS_DETAILS.IS_SUMMARY as ManageTask writes it and ValidateUpdateTask's own "iSummary == 1" reads it (1 a summary task); they were 1 and 2.</summary>
                NO = 0,
                YES = 1,
            }
            /// <summary>LockStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum LockStatus
            {
                LOCKED = 1,
            }
            /// <summary>MessageIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageIndex
            {
                Exception = 1,
                GetFieldValueFailed = 2,
                NoDataFound = 3,
                NoInput = 4,
                NoWBS = 5,
                TaskDoesNotExist = 6,
            }
            /// <summary>NotificationEventType values as the callers name them; spellings of one name are aliases.</summary>
            public enum NotificationEventType
            {
            }
            /// <summary>Mail events a WBS notification content is kept for (NOTIFICATION_EVENT_ID of WBS_NOTIFICATION_EVENTS_MASTER).</summary>
            public enum NotificationEvent
            {
                TaskScheduled = 1,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                CREATE = 1,
                CreateWBS = CREATE,
                EditWBS = UPDATE,
                m_Create = CREATE,
                REMOVE = 5,
                RemoveWBS = REMOVE,
                UPDATE = 7,
            }
            /// <summary>PlanningMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum PlanningMode
            {
                // A task's PLANNING_MODE: 0 a summary task whose dates roll up from its children (CWorkBreakdownStructure.GetPlannedProgressAsOn refuses its
                // planned progress), 1 planned by hand (copies of plain tasks are written 1, CWorkBreakdownStructure.PasteTask; .125 reads 1 as manual).
                ACTIVE = 0,
                INACTIVITY = 1,
            }
            /// <summary>Progress values as the callers name them; spellings of one name are aliases.</summary>
            public enum Progress
            {
                Effort = 0,
                Manual = 1,
            }
            /// <summary>ProgressValueType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProgressValueType
            {
                BOQ = 1,
                Count = 2,
                Manual = 3,
            }
            /// <summary>PropertyType values as the callers name them; spellings of one name are aliases.</summary>
            public enum PropertyType
            {
                CUST = 1,
            }
            /// <summary>QueryIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum QueryIndex
            {
                GetGenokeyOrderID = 30192,
                GetProjectResourceGenoHeader = 30193,
                GetUserGenoHeader = 3,
            }
            /// <summary>ResourceBookedLevels values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResourceBookedLevels
            {
                ActivityLevel = 1,
                BaseLevel = 2,
                NoLevel = 3,
                None = 0,
                ResourceLevel = 4,
                SummaryAndActivityLevel = 5,
                TaskLevel = 6,
                WorkPackageLevel = 7,
            }
            /// <summary>ScheduleConstraint values as the callers name them; spellings of one name are aliases.</summary>
            public enum ScheduleConstraint
            {
                FinishNoEarlierThan = (int)WBSTaskConstraint.FinishNoEarlierThan,
                FinishNoLaterThan = (int)WBSTaskConstraint.FinishNoLaterThan,
                MustFinishOn = (int)WBSTaskConstraint.MustFinishOn,
                MustStartOn = (int)WBSTaskConstraint.MustStartOn,
                StartNoEarlierThan = (int)WBSTaskConstraint.StartNoEarlierThan,
                StartNoLaterThan = (int)WBSTaskConstraint.StartNoLaterThan,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                // Rescheduling the uncompleted tasks (ValidateRescheduleUnCompletedTasks) moves the WBS's task dates, as updating the critical path (ModifyWBS) does: its edit right.
                AccessWBS = EDIT,
                // Scheduling a task (ValidateTaskScheduleAndStartWorkflow) checks Calendar on its WBS as the edit security SKIP_EDIT_SECURITY skips: its edit right.
                Calendar = EDIT,
                CanApprove = 3,
                CanAssignUser = 4,
                CanCancel = 5,
                CanComplete = 6,
                CanCreate = 7,
                // ChangeTaskLevel asks CanCreate of the WBS object type: its Create right (SecurityTypes.Create, CAN_ADD).
                Create = CanCreate,
                CanDeclineApprove = 8,
                CanDeclineReview = 9,
                CanEdit = 10,
                CanView = 11,
                // Locking a WBS (LockUnlockWBS) is an edit of it; TaskDelete (CompleteWBS) the delete right; WBSLevelReport,
                // checked by ReviseWBS alone, the revise right: each reads the right field of the action it is checked for.
                CRMI_WBS_LOCK_UNLOCK_BUTTON = EDIT,
                // Creating a task (ValidateCreateTask) adds to the WBS: the edit right of its object type.
                CREATE_TASK = EDIT,
                DELETE = 14,
                EDIT = 15,
                Edit = EDIT,
                ManageSecurity = 16,
                ManageTemplate = 17,
                // Updating the critical path (ValidateUpdateCriticalPath) changes the WBS's dates: its edit right.
                ModifyWBS = EDIT,
                NOMINAL = 19,
                // Removing a task from the WBS (ValidateRemoveTask) changes the WBS, as creating one does: its edit right.
                REMOVE_TASK_FROM_WBS = EDIT,
                Revise = 21,
                TaskDelete = DELETE,
                View = 23,
                // Viewing the details of a WBS (ValidatePasteTask) is its view right.
                ViewWorkBreakdownStructureDetails = View,
                WBSLevelReport = Revise,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                WBSName_Ascending = 1,
                WBSName_HM_Ascending = 2,
            }
            /// <summary>SQLIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLIndex
            {
                insertWBSProjectResourceGenoHeader = 30194,
                insertWBSUserGenoHeader = 30195,
                insertWBSWithHello = 3,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                Active = 1,
                APPROVED = 2,
                NONE = 0,
                ClosePending = 3,
            }
            /// <summary>SubObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubObjectTypes
            {
                DOC = 1,
            }
            /// <summary>TaskStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum TaskStatus
            {
                /// <summary>A finished task's WBS_DETAILS.STATUS (4: CWorkBreakdownStructure.PasteTask/.CalculateCustomerWeightage/.GetNotification).</summary>
                Completed = 4,
            }
            /// <summary>WBS values as the callers name them; spellings of one name are aliases.</summary>
            public enum WBS
            {
            }
            /// <summary>WbsLevelDisplayStyle values as the callers name them; spellings of one name are aliases.</summary>
            public enum WbsLevelDisplayStyle
            {
                WBS_Name_Ascending = 1,
                WBS_Name_HM_Ascending = 2,
            }
            /// <summary>WbsLinkType values as the callers name them; spellings of one name are aliases.</summary>
            public enum WbsLinkType
            {
                Predecessor = 1,
            }
            /// <summary>WBSProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum WBSProperties
            {
                All = 1,
                Header = 2,
                Notification = 3,
                TasksList = 4,
                UsersList = 5,
            }
            /// <summary>WBSStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum WBSStatus
            {
                Complete = (int)CEnumerator.WBSStatus.CLOSED,
            }
        }

        /// <summary>WorkbreakdownStructure groups the enums below.</summary>
        public static class WorkbreakdownStructure
        {
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                Edit = 1,
            }
        }

        /// <summary>WorkBreakdownStructure_Status values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkBreakdownStructure_Status
        {
            STARTED = 1,
        }

        /// <summary>WorkBreakdownStructurePlanMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkBreakdownStructurePlanMode
        {
            /// <summary>PLANNING_MODE 0, a summary task rolled up from its children (see WorkBreakdownStructure.PlanningMode.ACTIVE).</summary>
            AutomaticMode = (int)WorkBreakdownStructure.PlanningMode.ACTIVE,
        }

        /// <summary>WorkBreakdownStructureProgressType values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkBreakdownStructureProgressType
        {
            ETC = 1,
            PercentComplete = 2,
            Quantity = 3,
            TimeBased = 4,
        }

        /// <summary>Workdesk values as the callers name them; spellings of one name are aliases.</summary>
        public enum Workdesk
        {
            GetWBSLookupFromWBSIdentity = 1,
            GetWBSLookupFromWBSIdentityCurrentLevel = 2,
            WB_BASE_LISTING_WITH_SECURITY = 3,
        }

        /// <summary>WorkFlow groups the enums below and the numbers callers read from it directly.</summary>
        public static class WorkFlow
        {
            public const int BAR_SERVICE_RFQ = 1;
            public const int BAR_SERVICE_RFQ_INVITE_VENDORS = 2;
            public const int BAR_SUPPLY_RFQ = 3;
            public const int BAR_SUPPLY_RFQ_INVITE_VENDORS = 4;
            public const int BAR_SUPPLY_RFQ_MAIL_LOG = 5;
            public const string CURR_ROUTING_ID = "CURR_ROUTING_ID";
            public const string DESTINATION_STAGE_ID = "DESTINATION_STAGE_ID";
            public const string LOGIN_NAME = "LOGIN_NAME";
            public const string MAIN = "MAIN";
            public const string OBJECT_ID = "OBJECT_ID";
            public const string OBJECTS = "OBJECTS";
            public const string OBJECT_TYPE = "OBJECT_TYPE";
            public const string OPERATION = "OPERATION";
            public const string PROCESS_ID = "PROCESS_ID";
            public const string REASSIGNED_USER = "REASSIGNED_USER";
            public const string REASSIGNED_USERS_ADDED = "REASSIGNED_USERS_ADDED";
            public const string REASSIGNED_USERS_REMOVED = "REASSIGNED_USERS_REMOVED";
            public const string RESOURCE_TYPE = "RESOURCE_TYPE";
            public const string RESPONSE = "RESPONSE";
            public const string ROUTE_MESSAGE = "ROUTE_MESSAGE";
            public const string ROUTE_SUBJECT = "ROUTE_SUBJECT";
            public const string ROUTING_ID = "ROUTING_ID";
            public const string ROUTING_SUB_ID = "ROUTING_SUB_ID";
            public const string SOURCE_STAGE_ID = "SOURCE_STAGE_ID";
            public const int TENDER_PUBLISH = 25;
            public const string WF_TEAM_ID = "WF_TEAM_ID";
            /// <summary>StageTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum StageTypes
            {
                STAGE_ALTERNATIVE_USER = 1,
                STAGE_WITH_SIGN_OFF_ALLOWED_ONE_SIGNATURE = 2,
            }
            /// <summary>WORKFLOW_SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum WORKFLOW_SQL
            {
                WF_SQL_GET_MY_SUPERVISOR_TASK_COMMON = 1,
                WF_SQL_VALIDATE_OBJECT_WORKFLOW = 2,
            }
            /// <summary>WorkflowInput values as the callers name them; spellings of one name are aliases.</summary>
            public static class WorkflowInput
            {
                public const string PROCESS_ID = "PROCESS_ID";
            }
            /// <summary>WorkflowTables values as the callers name them; spellings of one name are aliases.</summary>
            public static class WorkflowTables
            {
                public const string PROCESS_DETAILS = "PROCESS_DETAILS";
            }
            /// <summary>ResourceActionType (ADD_UPDATE_DELETE_REOPEN of a resource row) values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResourceActionType
            {
                ADD = 1,
                UPDATE = 2,
                DELETE = 3,
                REOPEN = 4,
            }
        }

        /// <summary>WORKFLOW values as the callers name them; spellings of one name are aliases.</summary>
        public enum WORKFLOW
        {
            GENERAL_ERROR = 1,
            WF_COMMENTS_DATA = 2,
            WF_COMMENTS_DATA_BY_ID = 3,
            WF_COMMENTS_DATA_BY_ID_M1 = 4,
            WF_COMMENTS_DATA_BY_ID_M2 = 5,
            WF_COMMENTS_DATA_BY_ID_M3 = 6,
            WF_COMMENTS_DATA_BY_ID_M4 = 7,
            WF_COMMENTS_DATA_M1 = 8,
            WF_COMMENTS_DATA_M2 = 9,
            WF_COMMENTS_DATA_M3 = 10,
            WF_COMMENTS_DATA_M4 = 11,
        }

        /// <summary>WorkflowApprovalType values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkflowApprovalType
        {
            SkipWithoutApproval = 1,
        }

        /// <summary>WorkflowAssignment values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkflowAssignment
        {
        }

        /// <summary>WorkFlowCollection values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkFlowCollection
        {
            GetOperationLogDesc = 1,
            GetOperationLogDescByRouting = 2,
            GetOperationLogDescByStage = 3,
            GetOperationLogDescForFlush = 4,
            GetOperationLogDescForIndividualRouting = 5,
            GetOperationLogDescForRedirect = 6,
            GetStageName = 7,
            GetStageNameByStageID = 8,
            GetTowardStageName = 9,
        }

        /// <summary>WorkflowErrors values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkflowErrors
        {
            MSG_GENERAL_ERROR = 1,
            MSG_INPUT_VIOLATION = 2,
        }

        /// <summary>WorkflowException values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkflowException
        {
            Misc_OperationFailed = 1,
            Misc_OperationFailedWithError = 2,
            MSG_WorkflowManagementLogicErrorOccurred = 3,
            Stage_Status_Type_Flexible_Cannot_Removed_Resource = 4,
            Validation_Send_Stage_routing_Info_Not_Found = 5,
            Validation_User_Already_Got_To_Complete = 6,
            Validation_User_Assigned_Only_Once_Approve_Reassign_Add_User_To_Groups = 7,
            Validation_User_LoginName_Is_Empty = 8,
            Validation_User_To_be_Removed_Not_Exists = 9,
            Validation_User_To_Be_Updated_Not_Exists = 10,
            Validation_User_To_Be_Updated_When_Stage_Complete = 11,
            Validation_User_To_Removed_Only_One_In_Stage = 12,
            Validation_User_To_Removed_Validation_Done = 13,
        }

        /// <summary>WorkflowExtOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkflowExtOperations
        {
            Execute = 1,
        }

        /// <summary>WorkFlowMandatoryOptions values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkFlowMandatoryOptions
        {
            // ValidateUpdateMeeting (CMeeting.ValidateUpdateMeeting) reads the agenda operations UpdateMeeting (CMeeting.UpdateMeeting) writes as Operation.MEETING_AGENDA_*: Save adds, Approve updates, Reject deletes.
            Approve = (int)Operation.MEETING_AGENDA_UPDATED,
            Reject = (int)Operation.MEETING_AGENDA_DELETED,
            Save = (int)Operation.MEETING_AGENDA_TIME_UPDATED,
        }

        /// <summary>WorkFlowMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkFlowMessages
        {
            InvalidSectionNameTablesNames = 1,
            NoInputsProvided = 2,
            WorkFlowExceptionCaught = 3,
        }

        /// <summary>WorkFlowMsgs values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkFlowMsgs
        {
            INVALID_PARAMS = 1,
        }

        /// <summary>WorkflowObjects values as the callers name them; spellings of one name are aliases.
        /// CWorkflow.LogOperation compares them with a run's object type as GetObjectTypeId gives it (an Objects value),
        /// so each is the Objects member of its object.</summary>
        public enum WorkflowObjects
        {
            BOM = Objects.BOM,
            ChangeNote = Objects.ChangeNote,
            ChangeRequest = Objects.ChangeRequest,
            Document = Objects.Document,
            MOM = 5,
            Parts = Objects.Part,
            Task = Objects.Task,
        }

        /// <summary>WorkFlowObjectType values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkFlowObjectType
        {
            Task = 1,
        }

        /// <summary>WorkflowOperationType values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkflowOperationType
        {
            Edit = Masters.Operations.Modify,
        }

        /// <summary>WorkFlowQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkFlowQueries
        {
            BackgroundCheckWF = 1,
            GetAlertAfterPlanFinish = 2,
            GetAlertBeforePlanFinish = 3,
            GetWFRunStageResources = 4,
            UpdateWFTableWithPars = 5,
        }

        /// <summary>WorkflowSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkflowSQL
        {
            GetStepSecurity = 1,
        }

        /// <summary>WorkflowSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkflowSQLs
        {
            CHK_USER_ASSIGNED_TO_AUTO_ROUTE_STAGE = 1,
            DELETE_USER_ASSIGNED_FOR_AUTO_SEND_IN_RUN_RESOURCES = 2,
            GetActiveWFObject = 3,
            GetAllStageRes = 4,
            GET_DOC_INFORMATION = 5,
            GET_MANDATORY_RESOURCES = 6,
            GetResourcesRoutingHistory = 7,
            GetRoutingHistoryStageRes = 8,
            GetStageMailsSent = 9,
            GET_WF_FORWARD_PROGRESS = 10,
            LATEST_ROUTE_DETAILS = 11,
            SQLID_ACTIVATE_WF_RUN_STAGE_RES_LIST = 12,
            SQLID_DEACTIVATE_CC_REPLY_ON_PARENT_INSTANCE = 13,
            SQLID_DEACTIVATE_WF_RUN_STAGE_RES_LIST = 14,
            SQLID_GET_MESSAGE_CONTENT_MASTER_BY_CONTENT_LENGTH_AND_CONTENT = 15,
            SQLID_GET_RUN_DETAILS = 16,
            SQLID_GET_RUN_STAGES_WHERE_STAGE_NEXT_IS_STAGE_ID = 17,
            SQLID_GET_WFPROCESS_ROUTING_PLUS_FOR_KEY_FIELDS = 18,
            SQLID_GET_WF_RUN_INVITE_LIST = 19,
            SQLID_GET_WORKFLOW_HIERARCHY_INFO = 20,
            SQLID_INSERT_WF_RUN_STAGE_RES_CC_LIST = 21,
            SQLID_INSERT_WF_RUN_STAGE_RES_LIST = 22,
            SQLID_UPDATE_RES_CC_LIST = 23,
            SQLID_UPDATE_RES_LIST = 24,
            SQLID_UPDATE_RUN_APPROVAL_POOL_ITEM_STATUS = 25,
            SQLID_UPDATE_RUN_ROUTING_TASK_STATUS = 26,
            SQLID_UPDATE_WORKFLOW_RUN_STAGES_STATUS = 27,
            UPDATE_AUTO_CLOSE_ATTEMPT_IN_WF_DETAILS = 28,
            UPDATE_RUN_RESOURCES_ASSIGNED_FOR_AUTO_ROUTE = 29,
        }

        /// <summary>WorkflowStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkflowStatus
        {
            Active = 1,
            Completed = 2,
            Reopened = 3,
            Run = 4,
            // A routing entry not yet acted on: CanModifyStageResource reads its pending entries as STATUS 0.
            YetToComplete = 0,
        }

        /// <summary>WorkflowTeam values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkflowTeam
        {
            UNGUIDED_DMS = 1,
        }

        /// <summary>WorkflowTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkflowTypes
        {
            Advanced = 1,
            ControlledWorkflow = 2,
        }

        /// <summary>WorkOrder values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkOrder
        {
        }

        /// <summary>WorkplanSql values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkplanSql
        {
            SELECT_CALENDAR_OF_USER = 1,
        }

        /// <summary>WorkTracker values as the callers name them; spellings of one name are aliases.</summary>
        public enum WorkTracker
        {
        }

        /// <summary>Wrench groups the enums below.</summary>
        public static class Wrench
        {
            /// <summary>DatabaseTable values as the callers name them; spellings of one name are aliases.</summary>
            public enum DatabaseTable
            {
                TENDER_BID_EVALUATORS = 1,
                TENDER_MANAGEMENT_TEAM = 2,
            }
            /// <summary>MessageCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageCodes
            {
                // 1 is BizLogic.MessageCodes.ExceptionOccurred_s_, which CWorkBreakdownStructure.LogOperation also asks of Wrench: this one takes a number of its own.
                FailedToGetWBSRevisionNumber_ = 7,
                InvalidParameter_s_ = 2,
                InvalidWBSIdOrNotAccessible_s_ = 3,
                UnableToLinkWBS_ProjectFolder_ = 4,
                UnableToRetrieveTask_s_ = 5,
                UnableToUpdateWBSDetails_ = 6,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                DeleteWbsNotificationContent = 1,
                DeleteWbsUser = 2,
                TaskDetails = 3,
                UpdateWbs = 4,
                UpdateWbsNotificationContent = 5,
                UpdateWbsUser = 6,
                WbsDotNotation = 7,
                WbsTemplateDotNotation = 8,
            }
            /// <summary>TABLE_TWO values as the callers name them; spellings of one name are aliases.</summary>
            public enum TABLE_TWO
            {
                TASK_VERSION = 1,
                TASK_WORKFLOW = 2,
            }
            /// <summary>Tender values as the callers name them; spellings of one name are aliases.</summary>
            public enum Tender
            {
                TENDER_ID = 1,
            }
            /// <summary>TenderBidEvaluators values as the callers name them; spellings of one name are aliases.</summary>
            public enum TenderBidEvaluators
            {
                TENDER_ID = 1,
            }
            /// <summary>TenderManagementTeam values as the callers name them; spellings of one name are aliases.</summary>
            public enum TenderManagementTeam
            {
                TENDER_ID = 1,
            }
            /// <summary>User values as the callers name them; spellings of one name are aliases.</summary>
            public enum User
            {
                USER_ID = 1,
            }
            /// <summary>WBSLevelDisplayStyle values as the callers name them; spellings of one name are aliases.</summary>
            public enum WBSLevelDisplayStyle
            {
                AS_SEQUENCE_NO = 1,
                AS_WBS_NO = 2,
            }
            /// <summary>ManageResourceLoading values as the callers name them; spellings of one name are aliases.</summary>
            public enum ManageResourceLoading
            {
                GetResourceBookingDetailsByRawIDFilter = 1,
                GetOrderByIDFilter = 2,
                GetResourceBookingCountForFiveParamBtwnDateFilter = 3,
                GetResourceBookingCountForFourParamExFilter = 4,
            }
            /// <summary>Configurator values as the callers name them; spellings of one name are aliases.</summary>
            public enum Configurator
            {
                Projects = 1,
            }
            /// <summary>DocumentMessageCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocumentMessageCodes
            {
                DatasetValidationFailed = 1,
                NoDataToConsolidation = 2,
                NoDataAttachmentToConsolidation = 3,
                SoftwareError = 4,
            }
            /// <summary>DocumentQueryCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocumentQueryCodes
            {
                GetConsolidationData = 1,
                GetConsolidationDataComments = 2,
                GetAssociatedDoc = 3,
            }
        }

        /// <summary>WRENCH values as the callers name them; spellings of one name are aliases.</summary>
        public enum WRENCH
        {
            LOGIN_NAME_CANNOT_RETRIEVED_FROM_USER_PROFILE = 1,
            SELECT_ERROR = 2,
        }

        /// <summary>Wrench_ModelData values as the callers name them; spellings of one name are aliases.</summary>
        public enum Wrench_ModelData
        {
        }

        /// <summary>Wrench_TaskRule_Completion_Percentage values as the callers name them; spellings of one name are aliases.</summary>
        public enum Wrench_TaskRule_Completion_Percentage
        {
            BASED_ON_STAGES = 1,
        }

        /// <summary>WRENCHBLOCK values as the callers name them; spellings of one name are aliases.</summary>
        public enum WRENCHBLOCK
        {
            ALPHABET = 1,
        }

        /// <summary>WrenchColumns values as the callers name them; spellings of one name are aliases.</summary>
        public enum WrenchColumns
        {
            COST_CODE_ID = 1,
            CURRENCY_ID = 2,
            LOCATION_ID = 3,
            ORDER_ID = 4,
            SPECIALISATION_ID = 5,
            TASK_ID = 6,
            TENDER_ID = 7,
        }

        /// <summary>WrenchCore values as the callers name them; spellings of one name are aliases.</summary>
        public enum WrenchCore
        {
            Create = 1,
            Submit = 2,
            Update = 3,
            Vendor = 4,
        }

        /// <summary>WrenchFunctions values as the callers name them; spellings of one name are aliases.</summary>
        public enum WrenchFunctions
        {
            GENEALOGY_LOG = 1,
            WF_USER_GRP_GRP_LIST = 2,
            WF_USER_GRP_USER_LIST = 3,
        }

        /// <summary>WrenchMessageCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum WrenchMessageCodes
        {
            Genealogy_CannotSelfCopy = 1,
            Genealogy_DeletedRootNodeNotAllowed = 2,
            Genealogy_DeleteSelfCopy = 3,
            Genealogy_DelTypeMixed = 4,
            Genealogy_FolderAlreadyExists = 5,
            Genealogy_GenoKeyInvalid = 6,
            Genealogy_GenoKeyMissing = 7,
            Genealogy_LevelExceed = 8,
            Genealogy_MultipleOriginError = 9,
            Genealogy_NotValidFolder = 10,
            Genealogy_ParentGenoKeyMissing = 11,
            Unhandled = 12,
        }

        /// <summary>WRENCHMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum WRENCHMessages
        {
            MSG_ANOTHER_RECORD_EXISTS = 1,
            MSG_ERROR_OCCURED = 2,
            MSG_EXCEPTION_OCCURRED = 3,
            MSG_INVALID_ORDER_FILE_PATH_ID = 4,
            MSG_INVALID_ORDER_ID = 5,
            MSG_MISSING_INPUT_DATA = 6,
            MSG_YOU_ARE_NOT_AUTHORIZED_TO_CALL_METHOD = 7,
        }

        /// <summary>WrenchObject values as the callers name them; spellings of one name are aliases.</summary>
        public enum WrenchObject
        {
            USER = 1,
        }

        /// <summary>WrenchObjects values as the callers name them; spellings of one name are aliases.</summary>
        public enum WrenchObjects
        {
            Lot = 1,
            WaferMove = 2,
        }

        /// <summary>WrenchRadarProcess values as the callers name them; spellings of one name are aliases.</summary>
        public enum WrenchRadarProcess
        {
            RouteRun = 1,
        }

        /// <summary>WrenchSLTCreationStages values as the callers name them; spellings of one name are aliases.</summary>
        public enum WrenchSLTCreationStages
        {
            DAILY_MUSTER = 1,
            PACK_REPRO = 2,
        }

        /// <summary>WrenchTables values as the callers name them; spellings of one name are aliases.</summary>
        public enum WrenchTables
        {
            COST_CODE_MASTER = 1,
            CURRENCY_MASTER = 2,
            LOCATION_MASTER = 3,
            ORDER_MASTER = 4,
            SPECIALISATION_MASTER = 5,
            TENDER_DTL = 6,
            WBS_DETAILS = 7,
        }

        /// <summary>WrenchXchange groups the enums below.</summary>
        public static class WrenchXchange
        {
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                MAP_DTL_ID = 1,
                PROPERTY_MAP_ID = 2,
                WRENCH_XCHANGE_OBJECT_LINK = XCHANGE_OBJECT_LINK_ID,
                WRENCH_XCHANGE_PROPERTY_MAP_ID = PROPERTY_MAP_ID,
                XCHANGE_ID = 5,
                XCHANGE_OBJECT_LINK_ID = 6,
            }
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                PROC_WRENCHXCHANGE_SENDING = 1,
            }
            /// <summary>ModSql values as the callers name them; spellings of one name are aliases.</summary>
            public enum ModSql
            {
                GetRadarQueryXchngDtls = 1,
                GetRadarTransmittalQueryDtls = 2,
                GetTransmittalRadarDetails = 3,
                GetXchangeConfigData = 4,
                RetrieveCustomRadarDetails = 5,
                UpdateXchangeFileInfo = 6,
            }
            /// <summary>XchangeRequestOrigin values as the callers name them; spellings of one name are aliases.</summary>
            public enum XchangeRequestOrigin
            {
                SENDER = 1,
            }
            /// <summary>XchangeStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum XchangeStatus
            {
                INITIATED = 1,
                SEARCHING_FILES = 2,
            }
        }

        /// <summary>WrenchXchangeMoreInfoType values as the callers name them; spellings of one name are aliases.</summary>
        public enum WrenchXchangeMoreInfoType
        {
            DL_ID = 1,
            EMAIL_ADDRESS = 2,
            USER_GROUP = 3,
            USER_ID = 4,
        }

        /// <summary>WRTimeStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum WRTimeStatus
        {
            Approved = (int)TRLRequestStatus.Approved,
        }

        /// <summary>WXChange values as the callers name them; spellings of one name are aliases.</summary>
        public enum WXChange
        {
            GetFileDetailsToBeUploaded = 1,
            GetMatchingIdCount = 2,
            GetSystemId = 3,
            GetWrenchIdToUploadFolder = 4,
            GetWrenchXchangeInfo = 5,
            GetXchangeId = 6,
            UpdateFileURLInWXChange = 7,
        }

        /// <summary>
        /// Scheduling constraint of a task (CONSTRAINT_TYPE): the two without a date first, then the dated ones, so that a
        /// value above AsLateAsPossible carries a CONSTRAINT_DATE. ScheduleConstraint and TaskConstraintType name the same values.
        /// </summary>
        public enum WBSTaskConstraint
        {
            AsSoonAsPossible = 1,
            StartAsFastAsPossible = AsSoonAsPossible,
            AsLateAsPossible = 2,
            MustStartOn = 3,
            StartNoEarlierThan = 4,
            StartNoLaterThan = 5,
            MustFinishOn = 6,
            FinishAsSoonAsPossible = MustFinishOn,
            FinishNoEarlierThan = 7,
            FinishNoLaterThan = 8,
        }

        /// <summary>Message numbers of the WBS module (Modules.WORKBREAKDOWNSTRUCTURE) read by name.</summary>
        public enum WorkBreakdownStructureMessages
        {
            NRDATAFD = 1,
        }
    }
}
