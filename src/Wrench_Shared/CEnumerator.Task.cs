using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Task groups the enums below and the numbers callers read from it directly.</summary>
        public static class Task
        {
            /// <summary>Error messages of the task pieces (Modules.Task, Modules.BizLogicLayer).</summary>
            public enum Error
            {
                DatabaseAPIError = 20487,
                FormDoesNotExist = 20488,
                NoDocument = 20489,
                NoMDWKey = 20490,
                TaskDoesNotExist = 20491,
                UnexpectedError = 20492,
                UserWarning = 20493,
                WorksheetDoesNotExist = 20494,
            }
            public const int GetTaskDetails = 1;
            public const int Indent = 2;
            /// <summary>ActualEditing values as the callers name them; spellings of one name are aliases.</summary>
            public enum ActualEditing
            {
                LumpProgressPercentage = 1,
            }
            /// <summary>AssociationCategory values as the callers name them; spellings of one name are aliases.</summary>
            public enum AssociationCategory
            {
                ASC = 1,
            }
            /// <summary>AssosciationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum AssosciationType
            {
                CheckedOut = 1,
                NONE = 0,
                TASK = 2,
                TaskObjectDeliverable = 3,
            }
            /// <summary>BetaDistibutionType values as the callers name them; spellings of one name are aliases.</summary>
            public enum BetaDistibutionType
            {
                ETC = 1,
                INCREMENTAL = 2,
                LAC = 3,
                PLUS = 4,
                // BetaDistributeBudgetLineItem asks RATIO for each period's share of the total (it multiplies every row by the
                // amount): the period-by-period values CUtility.BetaDistribution gives as INCREMENTAL.
                RATIO = INCREMENTAL,
            }
            /// <summary>BetaDistributionCriteria values as the callers name them; spellings of one name are aliases.</summary>
            public enum BetaDistributionCriteria
            {
                BLOCK = 1,
                DATE = 2,
                DAY = 3,
                Day = DAY,
                DISTRIBUTION_DATE = 4,
                Distribution_Date = DISTRIBUTION_DATE,
                Equal_Division = 5,
                FIXED_DAY = 6,
                LAST_DATE = 7,
                MONTH = 8,
                Month = MONTH,
                MONTH_END = 9,
                Month_End = MONTH_END,
                // PlanDistribution and ForecastDistribution name the criteria of a task's MONTH_END, WEEK and DISTRIBUTION_DATE
                // settings so; CUtility.BetaDistribution reads them as the month end, the chosen weekday and the distribution date.
                Monthly = MONTH_END,
                NONE = 0,
                OneOff = 11,
                Utilization = DISTRIBUTION_DATE,
                WEEK = 13,
                Week = WEEK,
                Week_End = 14,
                Weekly = LAST_DATE,
            }
            /// <summary>BetaTimeInterval values as the callers name them; spellings of one name are aliases.</summary>
            public enum BetaTimeInterval
            {
                // A task's BETA_INTERVAL, which PlanDistribution passes here, is 0 for a week and 1 for a month (its rule names "Week "/"Month ", ValidateTask's 0 or 1).
                MONTH = 1,
                WEEK = 0,
            }
            /// <summary>CaptureWeightageAs values as the callers name them; spellings of one name are aliases.</summary>
            public enum CaptureWeightageAs
            {
                Percentage = 0,
                Factor = 1,
            }
            /// <summary>CMInhObjType values as the callers name them; spellings of one name are aliases.</summary>
            public enum CMInhObjType
            {
                Task = 1,
            }
            /// <summary>ErrorCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ErrorCodes
            {
                WFNone = 1,
                WFNoneNext = 2,
            }
            /// <summary>Fields values as the callers name them; spellings of one name are aliases.</summary>
            public enum Fields
            {
                APR_REQ_CODE = 1,
                CLIENT_DOC_NO = 2,
                DOC_GENO_KEY = 3,
                DOC_NO = 4,
                GENO_KEY = 5,
                IS_DOCUMENTTASK = 6,
                IS_SUMMARY = 7,
                PART_GENO_KEY = 8,
                SHEET_NO = 9,
                STATUS = 10,
                SYSTEM_ID = 11,
                TASK_NAME = 12,
                TASK_REVNO = 13,
                VENDOR_DOC_NO = 14,
                WBS_ID = 15,
                WBS_NAME = 16,
                WF_TEAM_ID = 17,
            }
            /// <summary>Input values as the callers name them; spellings of one name are aliases.</summary>
            public enum Input
            {
                INPUT_MAIN = 1,
                PROCESS_DETAILS = 2,
            }
            /// <summary>IsSummaryValues values as the callers name them; spellings of one name are aliases.</summary>
            public enum IsSummaryValues
            {
                IsTask = 0, // CWorkBreakdownStructure.TaskScheduleAndStartWorkflow (its only user) schedules the task rows: IS_SUMMARY 0, as first-commit CWorkBreakdownStructure.UpdateScheduleViolation/.PasteTask read a task (1 a summary task)
            }
            /// <summary>LinkingType values as the callers name them; spellings of one name are aliases.</summary>
            public enum LinkingType
            {
                PRECEDING = 1,
                SUBSEQUENT = 2,
            }
            /// <summary>MasterTask groups the enums below.</summary>
            public static class MasterTask
            {
                /// <summary>ProgressValueTypes values as the callers name them; spellings of one name are aliases.</summary>
                public enum ProgressValueTypes
                {
                    PHY_PERCENTAGE_COMPLETE = 1,
                }
            }
            /// <summary>Message values as the callers name them; spellings of one name are aliases.</summary>
            public enum Message
            {
                NO_TASK = 1,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                FAILED_TO_UPDATE_INPUT = 1,
                RESULT_FOUND_UNKNOWN = 2,
                TASK_CONSTRAINTS_WARNING_DESC = 3,
                // 4 and 5 are Workflow.Messages' MANDATORY_INFO_MISSING and WORKFLOW_IN_PROGRESS, which CWorkBreakdownStructure.SendMailTaskSchedule and
                // .ValidateStartWorkflow also ask of BizLogic: these two take numbers of their own.
                TASK_INVALID = 97,
                TASK_WITH_ASSIGNMENTS = 98,
                UpdateTask_NotAvailable = 6,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                // ManageTaskLevel sets the levels of a task that CreateTask has added (it passes Create, the level code reads Add).
                Add = CREATE,
                // PasteTask passes AddParent for each task it adds under its new parent: the levels are worked out as for an added task.
                AddParent = Add,
                changeTaskMaxLevel = 3,
                changeTaskMinLevel = 4,
                changeTaskPositionDown = 5,
                changeTaskPositionUp = 6,
                Complete = 7,
                Copy = 8,
                CREATE = 9,
                Create = CREATE,
                Delete = 10,
                // SubmitTimeSheet and UpdateDocument hand ManageTask their task edit as EDIT; it is the Update that ManageTask handles.
                EDIT = UPDATE,
                Edit = EDIT,
                FullEdit = UPDATE,
                m_Create = CREATE,
                // ApproveCR and ManageTaskBulk hand ManageTask a task modification as Modify: ManageTask's Update.
                Modify = UPDATE,
                Move = 15,
                Move_Down = 16,
                Move_Up = 17,
                // UpdateTask passes Paste for the level codes of a renamed task, which ManageTaskLevel works out as for a moved (pasted) task.
                Paste = Move,
                REMOVE = Delete,
                RemoveRelatedItems = 20,
                Save = 21,
                // BulkAttachRelatedItems passes Schedule for the update of each task with its related items (UpdateTask's input).
                Schedule = UPDATE,
                TK_UPDATE = UPDATE,
                UPDATE = 23,
                Update = UPDATE,
                UpdateDetails = 24,
                UpdateID = 25,
                UpdateRule = 26,
            }
            /// <summary>PlanningMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum PlanningMode
            {
                ManualPlanning = 1,
            }
            /// <summary>ProgressClosure values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProgressClosure
            {
                CLOSURE = 1,
                PROGRESS = 2,
                Send = 3,
            }
            /// <summary>ProgressClosureValues values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProgressClosureValues
            {
                CLOSURE_APPROVED = 1,
                NONE = 0,
            }
            /// <summary>ProgressMeasuredIn values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProgressMeasuredIn
            {
                Lump = 1,
                Percentage = 2,
                Quantity = 3,
            }
            /// <summary>ProgressValueType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProgressValueType
            {
                TodoCount = 1,
            }
            /// <summary>ReturnCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ReturnCodes
            {
                BETA_DISTRIBUTE_FAILED = 15,
                INVALID_INPUT = 9,
            }
            /// <summary>RevisePurpose values as the callers name them; spellings of one name are aliases.</summary>
            public enum RevisePurpose
            {
                NONE = 0,
                Process = 1,
                Revision = 2,
                Undefined = 3,
                AfterDocRevise = 4,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                ACTUALS_FINISH_DATE = 1,
                ACTUALS_START_DATE = 2,
                ADD_INSERT = 3,
                AddTaskWithParent = 4,
                // The right BetaDistributeResDetails checks to spread a booking of a task: booking on the task (TaskLevelMode), editing it.
                AllowToBook = EDIT,
                ApplyBaseline = 6,
                AssignSelf = 7,
                ATTACHMENT_DELETE = 8,
                AttachRelatedItem = 9,
                CanAccessWeltatorTools = 10,
                CanActOnStatus = 11,
                CanApproveDeclineStatus = 12,
                CanApproveStatus = 13,
                CanAssign = 14,
                CanCancelStatus = 15,
                CanCompleteStatus = 16,
                CanDecline = 17,
                CanDeclineStatus = 18,
                CanEdit = 19,
                CanEditRelatedFiles = 20,
                CanRelatedFilesUpdate = 21,
                CanReviewDeclineStatus = 22,
                CanUpload = 23,
                CanView = 24,
                CanViewRelatedFiles = 25,
                Create = 26,
                CREATE_PRECEDING = 27,
                CREATE_PROJECT_TEMPLATE = 28,
                CREATE_SUBSEQUENT = 29,
                CreateSubtask = 30,
                DELETE = 31,
                DELETEGENEALOGY = 32,
                DeleteResources = 33,
                EDIT = 34,
                Edit = EDIT,
                Edit_Only_If_Task_Suspended = 35,
                // The edit right ValidateRemoveTask checks on each task it removes: editing the task.
                EDIT_TASK = EDIT,
                FLUSH_WORKFLOW = 37,
                // Flushing a task's workflow (ValidateFlushWF) is the FlushWorkflow right (CAN_FLUSH_WORKFLOW) that CSecurity.GetSecurityAccessFields maps.
                FlushWorkflow = FLUSH_WORKFLOW,
                FULL_CONTROL = 38,
                FullControl = FULL_CONTROL,
                // Full control of a task (ValidateAssignWF) maps to no one field: it is every right of the type, as ALL_OPERATIONS reads (CSecurity.GetSecurityAccess).
                ALL_OPERATIONS = FULL_CONTROL,
                GENEALOGY_EDIT_TARGET = 39,
                GN_TSK_MAIN_ADD_REV = 40,
                iTaskWorkflow = 41,
                MANAGE_CHECKLIST = 42,
                ManageNotification = 43,
                Manager_View = 44,
                MANAGE_TASK_SECURITY = 45,
                // Updating a task (ValidateUpdateTask, for a user who is not the active user of its workflow) is an edit of it.
                Modify = EDIT,
                None = 0,
                ReassignResources = 47,
                Redirect = 48,
                SetChecklist = 49,
                START_WORKFLOW = 50,
                // The right StartWorkFlow checks on a task is the start-workflow right (SecurityTypes.StartWorkFlow, CAN_START_WORKFLOW).
                StartWorkFlow = START_WORKFLOW,
                TaskFile_Modify = 51,
                TASK_GENO_SETTING = 52,
                // The right ValidateManageResourceLoading checks to book roles and resources on a task: editing the task.
                TaskLevelMode = EDIT,
                // The right ValidateManageRuleCriteria checks to set the date criteria of a task's rule set: editing the task.
                Update = EDIT,
                UpdTaskWbs = 55,
                VIEW = 56,
                View = VIEW,
                ViewActivities = 57,
                View_Only_If_Assigned_Or_Task_Completed_Or_Closed_Or_Cancelled = 58,
            }
            /// <summary>SQLCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLCodes
            {
                CheckResourceDestination = 1,
                GetMyDirParentID = 2,
                GetTaskDetailsForTaskScheduling = 3,
            }
            /// <summary>Task queries read by the task linking and rule pieces (Modules.Task).</summary>
            public enum SQLStatements
            {
                WBS_TASK_LINK_CONSTRAINTS_SELECT = 1,
                GET_TASK_ON_RULECRITERIA = 2,
                WBS_TASK_RULE_SELECT = 3,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                GET_ALLCON_FOR_SCH_ALERT = 30186,
                GET_TASK_MIN_DET_W_ID = 30187,
                SET_DET_REMOVEFLOW = 9,
            }
            /// <summary>Start_Complete values as the callers name them; spellings of one name are aliases.</summary>
            public enum Start_Complete
            {
                Complete = 1,
                Start = 2,
            }
            /// <summary>State values as the callers name them; spellings of one name are aliases.</summary>
            public enum State
            {
                CLOSED = 1,
                SKIP = 2,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                Blank = 31,
                Cancelled = 2,
                Closed = 3,
                COMPLETE = 4,
                Complete = COMPLETE,
                /// <summary>A finished task's WBS_DETAILS.STATUS (4: CWorkBreakdownStructure.PasteTask/.CalculateCustomerWeightage/.GetNotification), as GetStatus_Task reads it.</summary>
                COmpleted = COMPLETE,
                Completed = COmpleted,
                CreateByFile = 6,
                Created = 7,
                /// <summary>A new task's WBS_DETAILS.STATUS (0: copies start at 0, CWorkBreakdownStructure.PasteTask; GetTaskList's behind-schedule filter, .60; a workflow needs 0 or 1, .46).</summary>
                Defined = 0,
                Execute = 9,
                External = 10,
                FailedSystemAbort = 11,
                FINISHED = 12,
                InDesign = 13,
                InProcess = 14,
                INPROGRESS = 15,
                InProgress = INPROGRESS,
                InProgressWithErrors = 16,
                /// <summary>A task not yet scheduled, as ScheduleTask reads WBS_DETAILS.STATUS: a new task (0, see Defined).</summary>
                New = Defined,
                NONE = 0,
                None = NONE,
                /// <summary>A task not started (0, see Defined): UpdateTaskStatus clears its actual dates.</summary>
                NOTSTARTED = Defined,
                NotStarted = NOTSTARTED,
                OnHold = 19,
                Open = 20,
                Paused = 21,
                PENDING = 22,
                Plannable = 23,
                /// <summary>A task that ScheduleTask reports as Scheduled: WBSScheduleAndBaseline starts its workflow (see Scheduled).</summary>
                PLANNED = Scheduled,
                ProgressClosed = 25,
                Progressing = 26,
                Propose = 27,
                Rejected = 28,
                Released = 29,
                Review = 30,
                /// <summary>A scheduled task's WBS_DETAILS.STATUS (1: WBSScheduleAndBaseline writes it, AutoTaskLinking resumes the workflow of a task at 1, a workflow needs 0 or 1, CWorkBreakdownStructure.WBSScheduleAndBaseline/.AutoTaskLinking/.AssignWF).</summary>
                Scheduled = 1,
                STOPPED = 32,
                Superseded = 33,
                /// <summary>A task that may still change level (ChangeTaskLevel): a new task, not yet scheduled or started (0, see Defined).</summary>
                Unassigned = Defined,
                UnderRevision = 35,
                WIP = 36,
                YetToRevise = 37,
            }
            /// <summary>TaskProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum TaskProperties
            {
                ActionItems = 1,
                CorrespondenceDetails = 2,
                Defects = 3,
                Details = 4,
                EventDetails = 5,
                Genealogy = 6,
                LogDetails = 7,
                ManageBOQ = 8,
                ManageTimesheet = 9,
                OldRevisions = 10,
                RelatedFiles = 11,
                RelatedItems = 12,
                RelatedSummary = 13,
                Relationships = 14,
                Resources = 15,
                RuleCriteria = 16,
                Tender = 17,
                TaskLinks = 18,
            }
            /// <summary>TaskRuleTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum TaskRuleTypes
            {
                Task = 1,
            }
            /// <summary>TaskStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum TaskStatus
            {
                Active = 1,
                /// <summary>A closed task's WBS_DETAILS.STATUS (ValidateCompleteTask refuses it), as IssueTask writes it: Task.Status.Closed (it was 2, which nothing writes).</summary>
                Closed = (int)Status.Closed,
                /// <summary>A finished task's WBS_DETAILS.STATUS (4, as CEnumerator.WorkBreakdownStructure.TaskStatus.Completed).</summary>
                Completed = 4,
                /// <summary>A task under way (WBS_DETAILS.STATUS), as Task.Status.InProgress.</summary>
                Inprogress = (int)Status.InProgress,
                /// <summary>A task not started: a new task's WBS_DETAILS.STATUS (0, as Task.Status.Defined).</summary>
                NotStarted = 0,
                Suspended = 6,
            }
            /// <summary>TaskType values as the callers name them; spellings of one name are aliases.</summary>
            public enum TaskType
            {
                SummaryTask = 1,
            }
            /// <summary>WBSLinkType values as the callers name them; spellings of one name are aliases.</summary>
            public enum WBSLinkType
            {
                DEPENDS = 1,
                FEEDBACK = 2,
            }
            /// <summary>WrenchTaskObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum WrenchTaskObjectType
            {
                Task = 1,
            }
        }
    }
}
