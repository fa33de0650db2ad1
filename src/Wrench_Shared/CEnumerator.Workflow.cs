using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Workflow groups the enums below and the numbers callers read from it directly.</summary>
        public static class Workflow
        {
            public const int GetCustomPropertyDetailsForObject = 1;
            public const int GetMandatoryWFPropertyDetailsForDefaultObject = 2;
            public const int GetMandatoryWFPropertyDetailsForSelectedWOrkflow = 3;
            public const int WORKFLOW_REPORT_CHECKOUT_DOCUMENTS = 4;
            /// <summary>Action values as the callers name them; spellings of one name are aliases.</summary>
            public enum Action
            {
                FYI = 1,
            }
            /// <summary>ActionTaker values as the callers name them; spellings of one name are aliases.</summary>
            public enum ActionTaker
            {
                User = 1,
            }
            /// <summary>Activity values as the callers name them; spellings of one name are aliases.</summary>
            public enum Activity
            {
                SendMail = 1,
            }
            /// <summary>AddedTypeAuto values as the callers name them; spellings of one name are aliases.</summary>
            public enum AddedTypeAuto
            {
                Added = 1,
            }
            /// <summary>AlertStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum AlertStatus
            {
                ALERTSTATUS_GREEN = 1,
                ALERTSTATUS_RED = 0, // CWorkflow.ValidateDataUpdateRoutingDetails (its only user) takes an entry's ALERT_STATUS from RED up to GREEN, the 0 to 1 that CWorkflow.GetSchemaDelegation gives the column
                // A new entry's alert status, written by ProcessAssign: 0, as CWorkflow.ProcessForward/.ProcessRoute/.ProcessActivateDeActivateStage write a new entry's (3 is outside CWorkflow.GetSchemaDelegation's 0 to 1).
                Ongoing = 0,
            }
            /// <summary>ApplyAsExternal values as the callers name them; spellings of one name are aliases.</summary>
            public enum ApplyAsExternal
            {
                Yes = 1,
            }
            /// <summary>APPROVAL_TYPE values as the callers name them; spellings of one name are aliases.</summary>
            public enum APPROVAL_TYPE
            {
                ALL = 1,
            }
            /// <summary>ApprovalOfStage values as the callers name them; spellings of one name are aliases.</summary>
            public enum ApprovalOfStage
            {
                Sequence = 1,
            }
            /// <summary>ApprovalStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum ApprovalStatus
            {
                WAITING = 1,
            }
            /// <summary>AssignmentStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum AssignmentStatus
            {
                COMPLETED = 1,
            }
            /// <summary>BypassStageOnStart values as the callers name them; spellings of one name are aliases.</summary>
            public enum BypassStageOnStart
            {
                On = 1,
            }
            /// <summary>CCType values as the callers name them; spellings of one name are aliases.</summary>
            public enum CCType
            {
                CC = 1,
                Standard = 2,
            }
            /// <summary>Columns values as the callers name them; spellings of one name are aliases.</summary>
            public enum Columns
            {
                OBJECT_ID = 1,
                OBJECT_TYPE = 2,
                RUN_ID = 3,
            }
            /// <summary>Errors values as the callers name them; spellings of one name are aliases.</summary>
            public enum Errors
            {
                DataError = 1,
                DuplicateSequenceNotAllowed = 2,
                InvalidInput = 3,
                InvalidSequence = 4,
                NoData = 5,
                NoStakeholdersFound = 6,
                NotAllowToChangeSequence = 7,
                OBJECT_NOT_IN_VALID_STATE = 8,
                PastDateNotAllowed = 9,
                RunExists = 10,
                SequenceValidationIsWrong = 11,
                StakeholderNotFound = 12,
            }
            /// <summary>ExternalStageType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ExternalStageType
            {
                SendOut = 1,
            }
            /// <summary>Get values as the callers name them; spellings of one name are aliases.</summary>
            public enum Get
            {
                WorkflowStatus = 1,
            }
            /// <summary>HoldState values as the callers name them; spellings of one name are aliases.</summary>
            public enum HoldState
            {
                Hold = 1,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                ACTIVATION_ID = 1,
                CONFIG_MAP_ID = 2,
                ePresStageResReview = RES_PRES_ID,
                GENERAL_LOG_ID = 4,
                LOG_ID = 5,
                LogId = LOG_ID,
                MEET_DIA_ID = 6,
                MESSAGE_CONTENT = MEET_DIA_ID,
                MessageContent = MEET_DIA_ID,
                MessageContentID = MEET_DIA_ID,
                MessageContentId = MEET_DIA_ID,
                MSG_CONTENT_MSTR = MEET_DIA_ID,
                RES_PRES_ID = 10,
                ROUTING_ID = 11,
                RoutingID = ROUTING_ID,
                RoutingId = ROUTING_ID,
                RUN_ID = 12,
                STAGE_ID = 13,
                WF_CONFIG_ACTIVATION_ID = ACTIVATION_ID,
                WF_CONFIG_ACTIVE_ERR_LOG_ID = LOG_ID,
                WF_MESSAGE_CONTENT_MASTER = MEET_DIA_ID,
                WFRunRouting = MEET_DIA_ID,
                WFRUNSTAGERESOURCELIST = 18,
                WORKFLOW_ID = 19,
                WorkflowRun = RUN_ID,
                WorkflowRunRouting = ROUTING_ID,
            }
            /// <summary>IsRead values as the callers name them; spellings of one name are aliases.</summary>
            public enum IsRead
            {
                // WF_RUN_ROUTING_HISTORY.IS_READ: CWorkflow.ProcessModifyStageResource writes 0 for a new entry, CWorkflow.GetSchemaDelegation offers it from 0 to 1.
                IS_NEW_TASK = 0,
                IS_READ = 1,
            }
            /// <summary>LinkType values as the callers name them; spellings of one name are aliases.</summary>
            public enum LinkType
            {
                Reassign = 1,
            }
            /// <summary>Listing values as the callers name them; spellings of one name are aliases.</summary>
            public enum Listing
            {
                GetWFTeamsByObject = 1,
                GetWFTeamsOnlyDocumentTask = 2,
            }
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                WorkOrderSent = 1,
                WorkOrder_Updated = 2,
                WorkOrder_Completed = 3,
                WorkOrder_Closed = 4,
                WorkOrder_Received = 5,
                POSent = 6,
                Task_Allocated = 7,
                TaskTransfered = 8,
                TaskHold = 9,
                TaskCompleted = 10,
            }
            /// <summary>MailType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailType
            {
                Customize = 1,
                Escalation = 3,
                Register = 4,
                Technical = 2,
            }
            /// <summary>Message values as the callers name them; spellings of one name are aliases.</summary>
            public enum Message
            {
                Activate_Cannot_Active_Object_Source_Already_In_Lock_Status = 1,
                Activate_Run_Status_Not_Valid = 2,
                ActivateStage = 3,
                ActivateStage_Do = 4,
                Can_Not_Activate_Stage_In_Current_Status = 5,
                Can_Not_Get_Current_Stage_Info = 6,
                Can_Not_Get_Run_Stage_Properties = 7,
                Can_Not_Hold_Stage_In_Current_Status = 8,
                Can_Not_Start_Ongoing_Multiple_Instances_Of_Stage = 9,
                Can_Not_Validate_Conditional_Stage = 10,
                HoldStage = 11,
                HoldStage_Do = 12,
                Source_Stages_Are_Not_Closed = 13,
                Stage_Hold_Not_Possible = 14,
                Stage_Is_Left_As_Check_Out_Process_Stage_Activation_Halted = 15,
                Stage_Is_On_Hold_Process_Stage_Activation_Halted = 16,
                Stage_Not_Created = 17,
                Supplied_Input_Data_Incorrect = 18,
                Time_Is_Lesser_Than_Current_Time = 19,
                User_Not_Associated_With_Souce_Stages = 20,
                Validate_Activate_DeActivate_Stage = 21,
                Workflow_Type_Not_Valid = 22,
            }
            /// <summary>MessageObject values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageObject
            {
                MessageContent = 1,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                DataSetEmpty = 1,
                DataSetMissingWithoutTable = 2,
                InputDataSetValidation = 3,
                MANDATORY_INFO_MISSING = 4,
                WORKFLOW_IN_PROGRESS = 5,
                WORKFLOW_INVALID = 6,
            }
            /// <summary>ModifyStageResource values as the callers name them; spellings of one name are aliases.</summary>
            public enum ModifyStageResource
            {
                ADD = 1,
                DELETE = 2,
                REOPEN = 3,
                UPDATE = 4,
            }
            /// <summary>ObjectId values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectId
            {
                XplorWorkflow = 1,
            }
            /// <summary>Objects values as the callers name them; spellings of one name are aliases.</summary>
            public enum Objects
            {
                TRACKING = 2,
                TRANSMITTAL = 3,
                WFPlanGraph = 1,
                WhorkFlowDesign = 4,
            }
            /// <summary>ObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectType
            {
                Document = (int)CEnumerator.Objects.iDoc,
                Task = (int)CEnumerator.Objects.TASK,
            }
            /// <summary>Operation values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operation
            {
                Finalize = 1,
                Reassign = 2,
                Transfer = 3,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                ACKNOWLEDGE = 1,
                Acknowledge = ACKNOWLEDGE,
                AcknowledgeReceipt = 2,
                ActionProgress = 3,
                ACTIVATE_STAGE = 4,
                ActivateStage = ACTIVATE_STAGE,
                // ProcessAssign hands UpdatePercentage the start of a run as Assign; UpdatePercentage reads it as Add (the start stage's percent).
                Add = ASSIGN,
                AddAttachments = 6,
                ADD_DOCUMENT = 7,
                AddNotes = 8,
                Approve = 9,
                Approved = SEND,
                ApproveStage = 11,
                ASSIGN = 12,
                Assign = ASSIGN,
                ASSIGN_BY_TYPE = 13,
                AssignToMe = 14,
                ASSIGN_TO_OTHER_STAGE = 15,
                AssistRequired = 16,
                AUTO_SEND = 17,
                AutoSend = AUTO_SEND,
                BYPASS = 18,
                Bypass = BYPASS,
                BypassStep = 19,
                CANCEL = 20,
                Cancel = CANCEL,
                ChangeAssignee = 21,
                CHANGE_OWNER = 22,
                ChangeStatusofScheduledReassignment = 23,
                CHANGE_TASK_ASSIGNEE = 24,
                Close = 25,
                CloseAsRegretted = 26,
                CLOSE_ROUTE = 27,
                COMPLETE = 28,
                Complete = COMPLETE,
                Create = 29,
                DE_ACTIVATE_STAGE = 30,
                Deactivate_Stage = DE_ACTIVATE_STAGE,
                Deactivate_Team = 31,
                Default = 32,
                DELETE = 33,
                DeleteAFilesInWF = 34,
                DeleteWorkflowObject = 35,
                DoAction = 36,
                EDIT = 37,
                Edit = EDIT,
                EW_REFRESHWORKFLOW = MODIFY_STAGE_RESOURCE,
                Finish = 39,
                Flush = FLUSH_WF,
                FLUSH_WF = 41,
                FlushWorkflow = 42,
                ForceClosed = 43,
                ForceSend = 44,
                FORWARD = 45,
                Forward = FORWARD,
                ForwardConfirm = 46,
                ForwardingChange_for_Progressing = 47,
                GeneratedForwarded = 48,
                HOLD = 49,
                Hold = HOLD,
                // ValidateActivateDeActivateStage reads a stage deactivation (ValidateWFOperations' DE_ACTIVATE_STAGE) as HoldStage.
                HoldStage = DE_ACTIVATE_STAGE,
                INITIALISE_EXE_SEQ = 51,
                Initiate = 52,
                INSERT = ASSIGN,
                Lapse = 54,
                MarkAsDeleted = 55,
                MODIFY_STAGE_RESOURCE = 56,
                ModifyStageResources = 57,
                Process = 58,
                ProcessManager_Acknowledge = ACKNOWLEDGE,
                ProcessManager_Assign = ASSIGN,
                ProcessManager_Bypass = 61,
                ProcessManager_Close = CLOSE_ROUTE,
                ProcessManager_Delegation = 63,
                ProcessManager_Forward = FORWARD,
                ProcessManager_Hold = HOLD,
                ProcessManager_ModifyStageResources = MODIFY_STAGE_RESOURCE,
                ProcessManager_PercentageUpdation = 67,
                ProcessManager_Redirect = 68,
                ProcessManager_Regret = REGRET,
                ProcessManager_Reopen = COMPLETE,
                ProcessManager_Resume = RESUME,
                ProcessManager_Send = SEND,
                // ReviewTimeRequest moves a request's run on to its next stage with the send input (run, routing, stages, resources).
                ProcessRequest = SEND,
                // CDocument.Release completes the releaser's step with the complete input (NEED_RELEASED_OBJECT, ValidateComplete).
                ProcessRun = COMPLETE,
                Progress = 75,
                RAD_HOLD_CANCEL_RESOURCES = 76,
                REASSIGN = 77,
                ReAssign = REASSIGN,
                Reassign = REASSIGN,
                ReassignUser = 78,
                Receive = Approve,
                REDIRECT = 80,
                Redirect = REDIRECT,
                RefreshResources = MODIFY_STAGE_RESOURCE,
                REGRET = 82,
                Regret = REGRET,
                REJECT = 83,
                Reject = REJECT,
                // RemoveTask removes a task's run before the task with the flush input (PROCESS_ID, RUN_ID): FLUSH_WF is the operation that ends a run (ProcessFlushWF).
                Remove = FLUSH_WF,
                RemoveFlow = 85,
                RESET = 86,
                Resource = 87,
                Restart = 88,
                RESUME = 89,
                Resume = RESUME,
                ResumeTRQRequest = 90,
                Revise = 91,
                Route = 92,
                RouteComplete = 93,
                // ProcessAutoRoute hands ProcessRoute the send input (ProcessManager_Send's schema) under this name; ProcessRoute routes a send as SEND.
                RouteComplete_Execution = SEND,
                Routing = 95,
                // SubmitCR runs its change request into STARTING_STAGE_ID with the send input (run, routing, stages, resources), as RUN_ROUTE.
                RUN = SEND,
                RUN_ACK = ACKNOWLEDGE,
                RUN_ACTIVATE_DE_ACTIVATE_STAGE = 98,
                RUN_ASSIGN = ASSIGN,
                RUN_BREAK = 100,
                RUN_CLOSE = CLOSE_ROUTE,
                RUN_COMPLETE = COMPLETE,
                // WFOperations hands a stage deactivation on as this; GetInputSchema, ValidateInputData and ValidateWFOperations know it as DE_ACTIVATE_STAGE.
                RUN_DE_ACTIVATE_STAGE = DE_ACTIVATE_STAGE,
                // GetInputSchema/ValidateInputData take a delegation as ProcessManager_Delegation: its input is the one ProcessDelegation reads.
                RUN_DELEGATION = ProcessManager_Delegation,
                RUN_FLUSH = FLUSH_WF,
                RUN_FORWARD = FORWARD,
                RUN_HOLD = HOLD,
                RUN_MODIFYSTAGERESOURCE = MODIFY_STAGE_RESOURCE,
                RUN_REGRET = REGRET,
                RUN_RESUME = RESUME,
                RUN_ROUTE = SEND,
                RUN_ROUTING_MANUALLY = AUTO_SEND,
                RUN_START = 113,
                RUN_UPDATE_ROUTING_DETAILS = UPDATE_ROUTING_DETAILS,
                SAVE = 115,
                ScheduledReassign = 116,
                ScheduledReassignProcesses = 117,
                SEND = 118,
                Send = SEND,
                SendApprovalRequest = 119,
                SendBack = 120,
                SET_COMPLETE = CANCEL,
                Spoilback = 122,
                StageActivate = 123,
                StageDeactivate = DE_ACTIVATE_STAGE,
                START = 125,
                Start = START,
                StartWorkflow = ASSIGN,
                Stop = 127,
                StopWorkflow = 128,
                TakeAction = 129,
                Unmark = 130,
                // ApproveCR closes the approver's step with the complete input that ValidateApproveCR validates as Complete (same run, routing and comment).
                Update = COMPLETE,
                UPDATE_ROUTING_DETAILS = 132,
                UpdateRoutingDetails = UPDATE_ROUTING_DETAILS,
                VerifyGenaralWFDetails = 133,
                View = 134,
                WFApproval = COMPLETE,
                WFProcessList = 136,
                WorkflowActivateStage = 137,
                WorkflowDeActivateStage = DE_ACTIVATE_STAGE,
                // RejectTimeRequest sends a request's run on to its reject stage with the send input (run, routing, stages, resources).
                WorkflowMiddleToApproval = SEND,
            }
            /// <summary>OutboxStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum OutboxStatus
            {
                Pending = 1,
                Sent = 2,
            }
            /// <summary>ParallelStageApprovalStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum ParallelStageApprovalStatus
            {
                Required = 1,
            }
            /// <summary>Partitioning values as the callers name them; spellings of one name are aliases.</summary>
            public enum Partitioning
            {
                WF_AUTO_APPR = 1,
            }
            /// <summary>PendingByType values as the callers name them; spellings of one name are aliases.</summary>
            public enum PendingByType
            {
                RUN = 1,
            }
            /// <summary>PerformWFFunctions values as the callers name them; spellings of one name are aliases.</summary>
            public enum PerformWFFunctions
            {
                WfSecurityDetailsForObject = 1,
            }
            /// <summary>Predecessor_Successor values as the callers name them; spellings of one name are aliases.</summary>
            public enum Predecessor_Successor
            {
                BOTH = 1,
                None = 0,
                PREDECESSOR = 2,
                Predecessor = PREDECESSOR,
                SUCCESSOR = 3,
                Successor = SUCCESSOR,
                successor = SUCCESSOR,
            }
            /// <summary>Processes values as the callers name them; spellings of one name are aliases.</summary>
            public enum Processes
            {
                Meeting = 1,
            }
            /// <summary>ProcStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProcStatus
            {
                // The run's WF_RUN.STATUS while it is open.
                Running = Status.Active,
            }
            /// <summary>Progress values as the callers name them; spellings of one name are aliases.</summary>
            public enum Progress
            {
                OFF = 1,
                ON = 2,
            }
            /// <summary>ProgressClosureType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProgressClosureType
            {
                CLOSURE_STAGE = 1,
                PENDING_BY = 2,
                PROGRESS_STAGE = 3,
            }
            /// <summary>PropertyType values as the callers name them; spellings of one name are aliases.</summary>
            public enum PropertyType
            {
                TEAM_PROPERTIES = 1,
                WF_PROPERTIES = 2,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                Get_Users_Assigned_Stage = 1,
                WfConfiActiveErrLogActvts_Query = 2,
                WfConfigActivateErrorLogActvts_Upd_Query = 3,
                WFGetLinkedStages_Prdcssr_Query = 4,
                WFGetLinkedStages_Successor_Query = 5,
                WfSP_Param_Det_Query = 6,
            }
            /// <summary>ReassignmentStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum ReassignmentStatus
            {
                Deleted = 1,
            }
            /// <summary>ReassignType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ReassignType
            {
                Forward = 1,
            }
            /// <summary>Resource groups the enums below.</summary>
            public static class Resource
            {
                /// <summary>Type values as the callers name them; spellings of one name are aliases.</summary>
                public enum Type
                {
                    Action = 1,
                }
            }
            /// <summary>ResourceActions values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResourceActions
            {
                Add = 1,
                Reopen = 2,
                Update = 3,
            }
            /// <summary>ResourceProcessID values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResourceProcessID
            {
                None = 0,
            }
            /// <summary>ResourceStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResourceStatus
            {
                Accepted = 1,
                Active = Available,
                Approved = 3,
                Available = 0,
                Disbanded = 5,
                ForceClosed = 6,
                Pending = Available,
                Unrouted = 8,
            }
            /// <summary>ResourceType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResourceType
            {
                ActionList = 19,
                CC = (int)CCType.CC,
                Cc = CC,
                CCResource = CC,
                DomainAccounts = 4,
                Groups = 5,
                IndividuallyAssignedResource = Resource,
                Initiator = 7,
                Normal = Resource,
                OwnerRole = Resource,
                PrimaryResource = Resource,
                REASSIGN = Resource,
                Recipient = Resource,
                Resource = (int)CCType.Standard,
                Robo = 14,
                RoutedResource = 15,
                Routing = 16,
                USER = 17,
                User = USER,
                WFU = 18,
            }
            /// <summary>ResourceTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResourceTypes
            {
                Login = 1,
            }
            /// <summary>Response values as the callers name them; spellings of one name are aliases.</summary>
            public enum Response
            {
                Accepted = 0,
                Rejected = 1,
            }
            /// <summary>RevisionStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum RevisionStatus
            {
                COMPLETED = 4,
            }
            /// <summary>RobosActivateOn values as the callers name them; spellings of one name are aliases.</summary>
            public enum RobosActivateOn
            {
                Activation = 1,
                AfterRedirect = 2,
                Assign = 3,
                COMPLETE = 4,
                Complete = COMPLETE,
                CompleteStage = 5,
                Completion = 6,
                Enter = 7,
                Exit = 8,
                StartStage = 9,
                WithTheActivation = 10,
            }
            /// <summary>RouteResourceType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RouteResourceType
            {
                NOTIFY_ONLY = 1,
                NOTIFY_TODO = 2,
            }
            /// <summary>RouteSubType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RouteSubType
            {
                Action = 1,
                Forward = 2,
                Information = 3,
            }
            /// <summary>RoutingOrigin values as the callers name them; spellings of one name are aliases.</summary>
            public enum RoutingOrigin
            {
                Guided = 1,
            }
            /// <summary>RoutingStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum RoutingStatus
            {
                ACTIVE = 1,
            }
            /// <summary>RoutingSubType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RoutingSubType
            {
                RS_SEQUENCE = 1,
            }
            /// <summary>RowCount values as the callers name them; spellings of one name are aliases.</summary>
            public enum RowCount
            {
                // CWorkflow.IsScheduledReassignAvailable compares a Select(...).Length with it to add a login not yet listed.
                Zero = 0,
            }
            /// <summary>RunRoutingStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum RunRoutingStatus
            {
                NOTIFIED = 1,
                PENDING = 2,
            }
            /// <summary>RunStageStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum RunStageStatus
            {
                Active = 0,
            }
            /// <summary>RunStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum RunStatus
            {
                COMPLETED = 4,
                NotStarted = 2,
            }
            /// <summary>ScheduledProcesses values as the callers name them; spellings of one name are aliases.</summary>
            public enum ScheduledProcesses
            {
                Index = 1,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                ADD = Create,
                AddApproversNextAhead = 2,
                AddApproversParallel = 3,
                AddApproversSerial = 4,
                AddExhibits = 5,
                AddNotes = 6,
                AddRelateds = 7,
                ByPass = 8,
                CanActTask = 9,
                CanApproveDeclineTaskStatus = 10,
                CanApproveTaskStatus = 11,
                CanCancelTask = 12,
                CanCompleteTask = 13,
                Can_Delete_Running_Document = 14,
                Can_Download_Image = 15,
                Can_Mark_Or_Store_Markups = 16,
                Can_Print_Image = 17,
                CanReassignTaskUser = 18,
                Can_Review = 19,
                CanReviewDeclineTask = 20,
                Can_Review_Markups = 21,
                Can_View_Commented_Markups = 22,
                Create = 23,
                Create_Checklist_Rule = 42,
                DELETE = 24,
                Deletion = DELETE,
                LOGIN_IMPORT = 26,
                ManageSecurity = 27,
                MODIFY = 28,
                Modify = MODIFY,
                Edit = MODIFY,
                ModifyWorkflowTemplate = MODIFY,
                NOMINAL = 30,
                PART_DETAIL_ADD = 31,
                PART_DETAIL_EDIT = 32,
                PART_TIMER_ADD = 33,
                PART_TIMER_DELETE = 34,
                ReassignResource = 35,
                ReDirect = 36,
                ROUTE = 37,
                StartWorkFlow = 38,
                StopWorkflow = 39,
                UPDATE = MODIFY,
                WRITE = MODIFY,
            }
            /// <summary>SelectCommentId values as the callers name them; spellings of one name are aliases.</summary>
            public enum SelectCommentId
            {
                DocumentAutoSend = 1,
            }
            /// <summary>SendMail values as the callers name them; spellings of one name are aliases.</summary>
            public enum SendMail
            {
                Ongoing = 1,
            }
            /// <summary>SkipReassignSecurity values as the callers name them; spellings of one name are aliases.</summary>
            public enum SkipReassignSecurity
            {
                Skip = 1,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                GET_ACTIVE_WF_TASKS_OF_OBJECT = 1,
                GET_OBJECT_IN_CURR_TASK_WF = 2,
                GetProcessWFMetaData_1 = 3,
                GetRunStages_2 = 4,
                GetRunStages_3 = 5,
                GET_TASK_CREATOR_OF_CURTASK = 6,
                RunCheckList = 7,
                ActiveUserPropagation = 20109,
                GetActiveUser = 20110,
                GetMessageContentId = 20111,
                GetRoutingPropagationStatus = 20112,
                GetRunChecklist = 20113,
                GetRunResourceList = 20114,
                GetRunRoutingData = 20115,
                GetUserNameId = 20116,
                GetWorkFlowNextMaxOrder = 20117,
                GetWorkFlowRoutingInfo = 20118,
                InsertResource = 20119,
                InsertResourceCC = 20120,
                ModifyResource = 20121,
                RemoveChecklistRespHistory = 20122,
                RemoveChecklistRoutHistory = 20123,
                RemoveChecklistStageResources = 20124,
                ReopenResource = 20125,
                ReopenResourceRun = 20126,
                ReplaceRoutingHistory = 20127,
                UnHoldUnReadResource = 20128,
                UpdateHeldRoutingHistory = 20129,
                UpdateHeldStatus = 20130,
                UpdateWFRunStagesUserCounts = 20131,
            }
            /// <summary>SQL_Statement values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL_Statement
            {
                GetDocPHTransmittalViewCount = 1,
                GetStageLinkDetails = 2,
                GetTaskPHTransmittalViewCount = 3,
                GetWFObjectDetails = 4,
                IsStageValid = 5,
                ValidateBOMTaskHighVersion = 6,
            }
            /// <summary>sqlBank values as the callers name them; spellings of one name are aliases.</summary>
            public enum sqlBank
            {
                GetWFStageStakeholders = 1,
                ValidRoboObject = 2,
            }
            /// <summary>SQLCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLCodes
            {
                GetFirstStage = 1,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                DEL_ALL_ASSIGN_WASSIGN = 30196,
                GET_ASSIGNMENTS_W_TASK_ID = 30197,
                SET_DET_REMOVEFLOW = 9,
            }
            /// <summary>Stage groups the enums below.</summary>
            public static class Stage
            {
                /// <summary>Type values as the callers name them; spellings of one name are aliases.</summary>
                public enum Type
                {
                    Approval = 1,
                }
            }
            /// <summary>STAGE_CLOSURE values as the callers name them; spellings of one name are aliases.</summary>
            public enum STAGE_CLOSURE
            {
                SINGLE_STAGE = 1,
            }
            /// <summary>StageApproval values as the callers name them; spellings of one name are aliases.</summary>
            public enum StageApproval
            {
                FirstCome = 1,
            }
            /// <summary>StageApprovalType values as the callers name them; spellings of one name are aliases.</summary>
            public enum StageApprovalType
            {
                CONCURRENT = 1,
                Sequential = 2,
                SINGLE = 0,
            }
            /// <summary>StageID values as the callers name them; spellings of one name are aliases.</summary>
            public enum StageID
            {
                Begin = 1,
                In_Progress = 2,
                Start = 3,
            }
            /// <summary>StageProperty values as the callers name them; spellings of one name are aliases.</summary>
            public enum StageProperty
            {
                AllowParallelStage = 1,
                APPROVAL_OF_PARALLEL_STAGES = 2,
                APPROVAL_OF_STAGE = 3,
                ApprovalOfStage = APPROVAL_OF_STAGE,
                ApprovalType = 4,
                CONDITIONAL = 5,
                DocumentSubType = 6,
                HELD = 7,
                IS_EXTERNAL = 8,
                MANDATORY_RECIPIENTS = 9,
                RECEIPT = 10,
                StageApprovalType = 11,
                STAGE_ID = 12,
                StageStatus = 13,
                StageType = 14,
                STATUS = 15,
                TYPE = 16,
                Type = TYPE,
                WithdrawForStageById = 17,
            }
            /// <summary>StageResourceTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum StageResourceTypes
            {
                ASSOCIATEDWITH = 1,
            }
            /// <summary>StageRights values as the callers name them; spellings of one name are aliases.</summary>
            public enum StageRights
            {
                StartStage = 1,
            }
            /// <summary>StageStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum StageStatus
            {
                Abort = 1,
                Active = 0,
                Approved = 3,
                CloseForced = 4,
                Completed = 5,
                Created = 6,
                Disbanded = 7,
                Futuristic = 8,
                // A routing not yet acted on: activation writes STATUS 0 and the regret check (CWorkflow.ValidateRegret) wants 0.
                NoStatus = Active,
                Processing = 10,
                Reopened = 11,
                Returned = 12,
            }
            /// <summary>StageType values as the callers name them; spellings of one name are aliases.</summary>
            public enum StageType
            {
                Approval = 4,
                External = 2,
                GateKeeping = 3,
                MultipleDoers = 13,
                NON_STAGE = 5,
                ProcessManual = Approval,
                REGULAR = 7,
                Review = 8,
                Robotic = 9,
                StandardTask = 1,
                Start = StandardTask,
                Transmittal = 12,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                // An open run is WF_RUN.STATUS 0, as CDocument.Release and CMail.GetMailSendApproveRejectButton read it.
                Active = 0,
                Created = 2,
                Draft = 3,
                InProcess = Active,
                InProgress = Active,
                Ongoing = Active,
                READY = 7,
                Running = Active,
            }
            /// <summary>StatusRouting values as the callers name them; spellings of one name are aliases.</summary>
            public enum StatusRouting
            {
                Ongoing = 0,
            }
            /// <summary>StatusRun values as the callers name them; spellings of one name are aliases.</summary>
            public enum StatusRun
            {
                Ongoing = Status.Active,
            }
            /// <summary>TeamStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum TeamStatus
            {
                Active = 1,
                CheckedIn = 2,
            }
            /// <summary>WFStageStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum WFStageStatus
            {
                ASSIGNED = 1,
            }
            /// <summary>WFUserStageStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum WFUserStageStatus
            {
                WAITING = 1,
            }
            /// <summary>WorkflowBaseType values as the callers name them; spellings of one name are aliases. CWorkflow.IsScheduledReassignAvailable compares
            /// them with a run's object type (an Objects value): Invoice and Order are those Objects members; sales orders and
            /// supplier quotes have no Objects member, so no run's type is theirs.</summary>
            public enum WorkflowBaseType
            {
                Invoice = CEnumerator.Objects.Invoice,
                Order = CEnumerator.Objects.Order,
                SalesOrder = -3,
                SupplierQuote = -4,
            }
            /// <summary>WorkFlowEventTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum WorkFlowEventTypes
            {
                Workflow_Started = 1,
            }
            /// <summary>WorkflowType values as the callers name them; spellings of one name are aliases.</summary>
            public enum WorkflowType
            {
                Assignment = 22,
                ChangeManagement = 2,
                Flexible = 3,
                Guided = 1,
                History = STANDARD,
                Independant = 6,
                Initial = Guided,
                LateReview = 8,
                Lightweight = 9,
                NoFlow = 0,
                NON_STAGE = 11,
                NotAvailable = 12,
                OPTIONAL = Guided,
                Parallel = 14,
                Radar = 15,
                ReviewCheck = 16,
                Robotic = 17,
                Sequential = 18,
                STANDARD = NoFlow,
                Team = 20,
                WorkInProgress = 21,
            }
            /// <summary>WFQSQ (SQL bank numbers) values as the callers name them; spellings of one name are aliases.</summary>
            public enum WFQSQ
            {
                RUNNING_AND_COMPLETED_WORKFLOW_STATUS = 1,
            }
            /// <summary>Route groups the names of a route's parts.</summary>
            public static class Route
            {
                /// <summary>SubRoute groups the names of a sub-route.</summary>
                public static class SubRoute
                {
                    /// <summary>How a sub-route moves on (its PROGRESS_MODE, set from CAN_FORWARD, 1 when the owner may forward it).</summary>
                    public enum ProgressMode
                    {
                        WithoutOwnerAction = 0,
                    }
                }
            }
        }
    }
}
