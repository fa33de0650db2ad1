using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>DefectManagement groups the enums below and the numbers callers read from it directly.</summary>
        public static class DefectManagement
        {
            public const int CannotAssignApprover = 1;
            public const int CannotDeleteNotification = 2;
            public const int DeleteClosureValidation = 3;
            public const int DeleteDocumentValidation = 4;
            public const int DeleteNotificationValidation = 5;
            public const int DeleteTaskResolveUserValidation = 6;
            public const int DeleteTaskValidation = 7;
            public const int DocumentNoLongerExists = 8;
            public const int DuplicateClosureUsers = 9;
            public const int DuplicateDefectRefNo = 10;
            public const int DuplicateDocuments = 11;
            public const int DuplicateNotificationUsers = 12;
            public const int DuplicateRelatedTasks = 13;
            public const int DuplicateResolvedUsers = 14;
            public const int EditClosedDefect = 15;
            public const int EditClosedDefectNoClosureUsers = 16;
            public const int EditClosedDefectNoResolveUsers = 17;
            public const int GetTasksForIssue = 18;
            public const int InvalidApproverSpecified = 19;
            public const int InvalidBOQItemId = 20;
            public const int InvalidComplianceDurationType = 21;
            public const int InvalidDefectCategoryId = 22;
            public const int InvalidNonExecutionTaskId = 23;
            public const int InvalidOriginID = 24;
            public const int InvalidParentTaskId = 25;
            public const int InvalidSpecialisationId = 26;
            public const int InvalidTaskClosureUsers = 27;
            public const int InvalidTaskId = 28;
            public const int InvalidVendorId = 29;
            public const int InvalidWorkArea = 30;
            public const int IssueDoesNotExists = 31;
            // ValidateUpdateIssueGroup checks the users UpdateIssueGroup then adds (INSERT) and removes (DELETE).
            public const int ISSUE_GROUP_OPERATION_CLOSURE_USER_ADD = (int)IssueGroupClosureUsersOperation.INSERT;
            public const int ISSUE_GROUP_OPERATION_CLOSURE_USER_REMOVE = (int)IssueGroupClosureUsersOperation.DELETE;
            public const int ISSUE_GROUP_OPERATION_DEFAULT_RESOLVE_USER_ADD = (int)IssueGroupResolveUsersOperation.INSERT;
            public const int ISSUE_GROUP_OPERATION_DEFAULT_RESOLVE_USER_REMOVE = (int)IssueGroupResolveUsersOperation.DELETE;
            public const int ISSUE_GROUP_OPERATION_NOTIFICATION_USER_ADD = (int)IssueGroupNotificationUsersOperation.INSERT;
            public const int ISSUE_GROUP_OPERATION_NOTIFICATION_USER_REMOVE = (int)IssueGroupNotificationUsersOperation.DELETE;
            public const int MandatoryTargetDate = 38;
            public const int MultipleTaskResolveUsersToDelete = 39;
            public const int NoIssueDescription = 40;
            public const int NoTaskClosureUsersSpecified = 41;
            public const int NoTaskResolveUsersSpecified = 42;
            public const int NotATaskClosureUser = 43;
            public const int NotInvolvedInClosure = 44;
            public const int TaskNoLongerExists = 45;
            public const int ValidateIssue = 46;
            public const int ValidateUsers = 47;
            /// <summary>ApprovalStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum ApprovalStatus
            {
                /// <summary>RemoveIssue reads ISSUE_STATUS against it: an issue CreateIssue saved as a draft.</summary>
                Saved = IssueStatus.Draft,
                Verified = 2,
            }
            /// <summary>BOQTYPE values as the callers name them; spellings of one name are aliases.</summary>
            public enum BOQTYPE
            {
                External = 1,
            }
            /// <summary>ComplianceDurationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ComplianceDurationType
            {
            }
            /// <summary>DataFields values as the callers name them; spellings of one name are aliases.</summary>
            public static class DataFields
            {
                public const string DEFECT_CATEGORY_ID = "DEFECT_CATEGORY_ID";
                public const string ORD_AREA_ID = "ORD_AREA_ID";
            }
            /// <summary>DefectFields values as the callers name them; spellings of one name are aliases.</summary>
            public static class DefectFields
            {
                public const string SNAG_REF_NO = "SNAG_REF_NO";
            }
            /// <summary>DefectManagementMsg values as the callers name them; spellings of one name are aliases.</summary>
            public enum DefectManagementMsg
            {
                NO_SNAG_INSTANCE = 1,
                NO_SNAG_RECORD = 2,
                PROCESS_FAIL = 3,
                REMOVE_ACTIONABLE = 4,
            }
            /// <summary>DefectStatus groups the enums below.</summary>
            public static class DefectStatus
            {
                /// <summary>STANDARD values as the callers name them; spellings of one name are aliases.</summary>
                public enum STANDARD
                {
                }
            }
            /// <summary>DefectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum DefectType
            {
                /// <summary>An issue's category, as ValidateCreateIssue reads it (ValidateUpdateIssue as MasterType.CATEGORY).</summary>
                Defect = 4,
                QUALITY_DEFECT = 2,
                SAFETY_DEFECT = 3,
                /// <summary>A snag's category (DEFECT_CATEGORY_MASTER.DEFECT_TYPE 1, as ValidateCreateSnag reads it), read by ValidateUpdateSnag.</summary>
                Snag = 1,
            }
            /// <summary>Diagnosis values as the callers name them; spellings of one name are aliases.</summary>
            public enum Diagnosis
            {
                InvalidInputContainers = 1,
                NCRNotFound = 2,
                NCRRemoveNotValid = 3,
                RunTimeException = 4,
            }
            /// <summary>DocOperationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocOperationType
            {
                ADD = 1,
                DELETE = 2,
            }
            /// <summary>Documents values as the callers name them; spellings of one name are aliases.</summary>
            public enum Documents
            {
                HTML_Template = 1,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                ISSUE_GROUP_ID = GlobalIssueGroupId,
                IssueIdentifier = GlobalIssueId,
                ISSUE_PROCESS_ID = GlobalIssueProcessId,
                NCR = GlobalNcrId,
                NCR_GROUP_ID = GlobalNcrGroupId,
                NCR_PROCESS = GlobalNcrProcessId,
                Snag = GlobalSnagId,
                SNAG_PROCESS = GlobalSnagProcessId,
                GlobalSnagId = 9,
                GlobalIssueId = 10,
                GlobalNcrId = 11,
                GlobalDefectCategoryId = 12,
                GlobalSnagProcessId = 13,
                GlobalIssueProcessId = 14,
                GlobalNcrProcessId = 15,
                GlobalSnagGroupId = 16,
                GlobalIssueGroupId = 17,
                GlobalNcrGroupId = 18,
                GlobalOperationLogId = 19,
                SNAG_GROUP_ID = GlobalSnagGroupId,
                DefectCategory = GlobalDefectCategoryId,
            }
            /// <summary>ImageOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum ImageOperation
            {
                // CreateSnag hands its stored images to ProcessSnag, which relinks an image to the log row at 17 (CDefectManagement.ProcessSnag),
                // as CreateNCR passes 17 (CDefectManagement.CreateNCR); any other value inserts each image again as a step's.
                Snag_Creation = 17,
            }
            /// <summary>ImageType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ImageType
            {
                // The defect's own images are 1 (UpdateSnag stores 1, CDefectManagement.UpdateSnag); a step's are 2 (ProcessSnag).
                BaseImage = 1,
                Original = BaseImage,
            }
            /// <summary>ImageTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ImageTypes
            {
                PRINTED = 1,
            }
            /// <summary>IssueGroupClosureUsersOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum IssueGroupClosureUsersOperation
            {
                DELETE = 1,
                INSERT = 2,
            }
            /// <summary>IssueGroupNotificationUsersOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum IssueGroupNotificationUsersOperation
            {
                DELETE = 1,
                INSERT = 2,
            }
            /// <summary>IssueGroupResolveUsersOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum IssueGroupResolveUsersOperation
            {
                DELETE = 1,
                INSERT = 2,
            }
            /// <summary>IssueOperationType: the OPERATION_ID values UpdateIssue's first-commit literals act on (resolve users 3/4,
            /// notification users 5/6, closure users 7/8, tasks 15/16: insert/delete), which ValidateUpdateIssue checks.</summary>
            public enum IssueOperationType
            {
                ADD_NOTIFICATION = 5,
                DELETE = 4,
                DELETE_APPROVER = 8,
                DELETE_NOTIFICATION = 6,
                DELETE_RELATED_TASK = 16,
                INSERT = 3,
                INSERT_APPROVER = 7,
                INSERT_RELATED_TASK = 15,
            }
            /// <summary>IssueProcessingValidations values as the callers name them; spellings of one name are aliases.</summary>
            public enum IssueProcessingValidations
            {
                ApproverValidation = 1,
            }
            /// <summary>IssueStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum IssueStatus
            {
                Active = 1,
                Closed = 2,
                Created = 3,
                Draft = 4,
                Open = 5,
                Referred = 6,
                Resolved = 7,
            }
            /// <summary>MasterType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MasterType
            {
                BOQ_ITEM = 1,
                CATEGORY = DefectType.Defect,
            }
            /// <summary>MessageIndex values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageIndex
            {
                DuplicateClosureUsers = 1,
                DuplicateDocuments = 2,
                DuplicateNotificationUsers = 3,
                DuplicateResolveUsers = 4,
                DuplicateTasks = 5,
                ExcValidaatingCreateIssue = 6,
                InputIsNull = 7,
                InvalidApprover = 8,
                InvalidComplianceDurationType = 9,
                InvalidComponent = 10,
                InvalidDefectCategory = 11,
                InvalidDocument = 12,
                InvalidIssueRefNo = 13,
                InvalidIssueTasks = 14,
                InvalidMSTask = 15,
                InvalidOrderArea = 16,
                InvalidOrigin = 17,
                InvalidParentTask = 18,
                InvalidSpecialisation = 19,
                InvalidTasks = 20,
                InvalidVendor = 21,
                ResolveUsersCountExceeded = 22,
            }
            /// <summary>NCRGroup values as the callers name them; spellings of one name are aliases.</summary>
            public enum NCRGroup
            {
            }
            /// <summary>NCRNotificationSubTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum NCRNotificationSubTypes
            {
                DeleteNCR = 1,
                DeleteNCRMyTask = 2,
            }
            /// <summary>NCROperationType values as the callers name them; spellings of one name are aliases. ValidateUpdateNCR
            /// reads with them the OPERATION_ID that UpdateNCR reads as Operations: the users sent "as X" less those sent "as Y" are the
            /// added less the removed ones, so the resolve and notification user names are those operations.</summary>
            public enum NCROperationType
            {
                // ValidateUpdateNCR reads the documents and closure users UpdateNCR adds (and removes) at Operations.ADD_DOCUMENT/ADD_CLOSURE_USER (REMOVE_DOCUMENT).
                ACTION_DOCUMENT = Operations.ADD_DOCUMENT,
                APPROVED_BY = Operations.ADD_CLOSURE_USER,
                AUTHORISED = 3,
                MITIGATIOND_DOCUMENT = Operations.REMOVE_DOCUMENT,
                NOTIFY_USER = Operations.ADD_NOTIFICATION_USER,
                PRIMARY_NOTIFY_USER = Operations.REMOVE_NOTIFICATION_USER,
                PRIMARY_RESPONSIBLE = Operations.REMOVE_RESOLVE_USER,
                PRIMARY_WBS = 8,
                RESOLVED_BY = Operations.ADD_RESOLVE_USER,
                WBS_TASK = 10,
            }
            /// <summary>NCRStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum NCRStatus
            {
                /// <summary>The NCR_STATUS ProcessNCR reads as NCRStatus.CLOSED.</summary>
                CLOSED = Wrench_Shared.CEnumerator.NCRStatus.CLOSED,
                Closed = CLOSED,
                /// <summary>The NCR_STATUS CreateNCR writes as NonConformance.NCRStatus.Initial (saved for review).</summary>
                DRAFT = NonConformance.NCRStatus.Initial,
                OPEN = 3,
                /// <summary>A created NCR awaiting its approver (ValidateRemoveNCR lets its creator remove it, RemoveNCR tells only a notified approver): DRAFT.</summary>
                Pending = DRAFT,
                TO_BE_RECTIFIED = 5,
            }
            /// <summary>NCRType values as the callers name them; spellings of one name are aliases.</summary>
            public enum NCRType
            {
                QUALITY = 2,
                SAFETY = 1,
            }
            /// <summary>NCRTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum NCRTypes
            {
                Quality = 2,
                Safety = 1,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                ADD_CLOSURE_USER = 1,
                ADD_DOCUMENT = 2,
                ADD_FILE = 3,
                ADD_IMAGE = 4,
                ADD_NOTIFICATION_USER = 5,
                ADD_RESOLVE_USER = 6,
                ADD_TASK = 7,
                Create = 8,
                CreateSnag = 9,
                // CreateIssue hands its stored images to ProcessIssue, which relinks an image to the log row at 17 (CDefectManagement.ProcessIssue),
                // as CreateNCR passes 17; any other value inserts each image again as a step's.
                IssueImageUpload = 17,
                LogGenericMessage = 11,
                Modified = 12,
                Modify = 13,
                REMOVE = 27,
                REMOVE_CLOSURE_USER = 14,
                REMOVE_DOCUMENT = 15,
                REMOVE_FILE = 16,
                REMOVE_IMAGE = 17,
                REMOVE_NOTIFICATION_USER = 18,
                REMOVE_RESOLVE_USER = 19,
                REMOVE_SNAG = 20,
                REMOVE_TASK = 21,
                SNAG_CLOSURE_USER_ADD = 28,
                SNAG_CLOSURE_USER_DELETE = 29,
                SNAG_DOCUMENT_ADD = 30,
                SNAG_DOCUMENT_DELETE = 31,
                SNAG_FILE_ADD = 32,
                SNAG_FILE_DELETE = 33,
                SNAG_IMAGE_ADD = 34,
                SNAG_IMAGE_DELETE = 35,
                SNAG_NOTIFICATION_USER_ADD = 36,
                SNAG_NOTIFICATION_USER_DELETE = 37,
                SNAG_RESOLVE_USER_ADD = 38,
                SNAG_RESOLVE_USER_DELETE = 39,
                SNAG_STATUS_CHANGE = 22,
                SNAG_TASK_ADD = 40,
                SNAG_TASK_DELETE = 41,
                SNAG_UPDATED = 42,
                STATUSCHANGED = 23,
                SYS_REMOVE_ISSUE = 24,
                UPDATE = 25,
                UpdateStatus = 26,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases. Each is an INSERT into the table its description names.</summary>
            public enum Queries
            {
                [System.ComponentModel.Description("SNAG_CLOSURE_USERS")] InsertSnagClosureUsers = 1,
                [System.ComponentModel.Description("SNAG_DOCUMENTS")] InsertSnagDocuments = 2,
                [System.ComponentModel.Description("SNAG_FILES")] InsertSnagFiles = 3,
                [System.ComponentModel.Description("SNAG_HDR")] InsertSnagHeader = 4,
                [System.ComponentModel.Description("SNAG_IMAGES")] InsertSnagImages = 5,
                [System.ComponentModel.Description("SNAG_NOTIFICATION_USERS")] InsertSnagNotificationUsers = 6,
                [System.ComponentModel.Description("SNAG_RESOLVE_USERS")] InsertSnagResolveUsers = 7,
                [System.ComponentModel.Description("SNAG_TASKS")] InsertSnagTasks = 8,
            }
            /// <summary>Query values as the callers name them; spellings of one name are aliases.</summary>
            public enum Query
            {
                GetIssueTaskCountByID = 1,
                GetIssueTaskCountByParentTaskID = 2,
            }
            /// <summary>SnagClosureOperationId values as the callers name them; spellings of one name are aliases.</summary>
            public enum SnagClosureOperationId
            {
                // ValidateUpdateSnag checks the users UpdateSnag then adds (Save) and removes (SaveNew).
                Save = Operations.SNAG_CLOSURE_USER_ADD,
                SaveNew = Operations.SNAG_CLOSURE_USER_DELETE,
            }
            /// <summary>SnagDocumentsOperationId values as the callers name them; spellings of one name are aliases.</summary>
            public enum SnagDocumentsOperationId
            {
                // ValidateUpdateSnag checks the documents UpdateSnag then adds (New) and removes (SaveExisting).
                New = Operations.SNAG_DOCUMENT_ADD,
                SaveExisting = Operations.SNAG_DOCUMENT_DELETE,
            }
            /// <summary>SnagGroupOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum SnagGroupOperations
            {
                // The numbers ValidateUpdateSnagGroup reads as first-commit literals: resolve 3/4, notified 5/6, closing 7/8 (add/remove).
                ResolveUsersAdd = 3,
                ResolveUsersRemove = 4,
                NotificationUsersAdd = 5,
                NotificationUsersRemove = 6,
                ClosureUsersAdd = 7,
                ClosureUsersRemove = 8,
            }
            /// <summary>SnagNotificationOperationId values as the callers name them; spellings of one name are aliases.</summary>
            public enum SnagNotificationOperationId
            {
                // ValidateUpdateSnag checks the users UpdateSnag then adds (Save) and removes (SaveNew).
                Save = Operations.SNAG_NOTIFICATION_USER_ADD,
                SaveNew = Operations.SNAG_NOTIFICATION_USER_DELETE,
            }
            /// <summary>SnagResolveOperationId values as the callers name them; spellings of one name are aliases.</summary>
            public enum SnagResolveOperationId
            {
                // ValidateUpdateSnag checks the users UpdateSnag then adds (Save) and removes (SaveNew).
                Save = Operations.SNAG_RESOLVE_USER_ADD,
                SaveNew = Operations.SNAG_RESOLVE_USER_DELETE,
            }
            /// <summary>SnagStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum SnagStatus
            {
                CLOSED = 5,
                Closed = CLOSED,
                CONTRACTOR_ASSIGNED = 4,
                Created = 1,
                Draft = 2,
                NEW_OR_CREATED = Created,
            }
            /// <summary>SnagTasksOperationId values as the callers name them; spellings of one name are aliases.</summary>
            public enum SnagTasksOperationId
            {
                SaveExisting = 1,
                SaveNew = 2,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                GET_SNAG_COMMENTS_DATA = 1,
                GET_SNAG_DIST_INFO = 2,
                GET_SNAG_DISTNOTIFY_INFO = 3,
                GET_SNAG_FILE_INFO = 4,
                GET_SNAG_INFO = 5,
                GET_SNAG_NOTIFY_INFO = 6,
                REMOVE_BCCMAIL_DETAIL = 7,
                REMOVE_CCMAIL_DETAIL = 8,
                REMOVE_MAIL = 9,
                REMOVE_MAILATTACH_DETAIL = 10,
                REMOVE_MAILCONTENT = 11,
                REMOVE_MAIL_EXTUSER_DETAIL = 12,
                REMOVE_MAIL_REPORTS = 13,
                REMOVE_MAIL_USER_DETAIL = 14,
                REMOVE_SNAG = 15,
                REMOVE_TO_MAIL_DETAIL = 16,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                DIST_REMOVED = 1,
                IS_ACTIVE = 2,
                PENDING = 3,
            }
            /// <summary>Statuses values as the callers name them; spellings of one name are aliases.</summary>
            public enum Statuses
            {
                OPEN = 1,
            }
            /// <summary>SubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubOperations
            {
                DeleteToCreatedBy = 1,
                DeleteToReassign = 2,
            }
            /// <summary>TableNames values as the callers name them; spellings of one name are aliases.</summary>
            public static class TableNames
            {
                public const string DEFECT_CATEGORY_MASTER = "DEFECT_CATEGORY_MASTER";
            }
            /// <summary>YesNo values as the callers name them; spellings of one name are aliases.</summary>
            public enum YesNo
            {
                Yes = 1,
            }
            /// <summary>MessageIds (message bank numbers of DEFECT_MANAGEMENT) values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageIds
            {
                REQUEST_OBJECT_NULL = 1,
                CREATE_ISSUE_GROUP_EXCEPTION = 2,
            }
            /// <summary>Numbers of the NCR queries of the defect-management SQL bank.</summary>
            public const int GetNCRHeaderDetails = 301;
            public const int GetNCRMyTaskDetails = 302;
            public const int GetNCRResponderDetails = 303;
            public const int GetNCRWatcherDetails = 304;
            public const int GetNCRAttachmentDetails = 305;
            public const int GetNCRResponseAttachmentDetails = 306;
            public const int DeleteNCRHdrExt = 307;
            public const int DeleteNCRHdr = 308;
            public const int DeleteNCRDet = 309;
            public const int DeleteNCRAttachment = 310;
            public const int DeleteNCRResponseAttachment = 311;
            public const int DeleteNCRWatcher = 312;
            public const int DeleteNCRExtention = 313;
            public const int ClearParentNCRReference = 314;
            public const int DeleteMyListForDefMgmt = 315;
            public const int DeleteMyTaskForNotificationDefMgmt = 316;
        }
    }
}
