/*
 * Gathers the fixed message numbers the program hands to its message bank: two int constants, many
 * nested enums that each hold one group of numbers, and three members (BizLogicModules,
 * Categories, MeetingStatusCode) that re-expose values of Wrench_Shared.CEnumerator. No member
 * runs code. Every value is a compile-time constant, so a caller carries the number itself and
 * sees a change only once it is rebuilt against this class. Most groups restart at 1, so a number
 * means something only together with its group: TASK.TASK_ID__REQD, DBERROR.DB_ERR and
 * WORKFLOW.TASK_AND_LINKED_OBJECT_MUST_USE_SAME_WORKFLOW all hold 1.
 */
using Wrench_Shared;

namespace Wrench_MessageBank
{
    /// <summary>
    /// The numbers and names callers read as CMsgManager.X.Y: message and SQL bank numbers (enums, numbered in the
    /// order the callers name them), and table and column names (their own names). Declared in this base class so that
    /// `using static Wrench_MessageBank.CMsgManager` does not import them where a file means a type of the same name.
    /// </summary>
    public class CMsgManagerCodes
    {
        #region Constants

        /// <summary>
        /// A bare const int, unlike the enums below, has no type of its own. Any int can stand
        /// where it is expected, and the compiler copies the 1 into each caller.
        /// </summary>
        public const int cnMSG_PROCESSING_ERROR = 1;
        /// <summary>
        /// Holds 2 and shares the untyped int space with cnMSG_PROCESSING_ERROR, so the two can be
        /// told apart only by value.
        /// </summary>
        public const int cnMSG_NEED_VALID_INPUT_ID = 2;

        #endregion

        /// <summary>TASK numbers.</summary>
        public enum TASK
        {
            /// <summary>
            /// Every member carries an explicit number, so moving a line keeps its value. Dropping
            /// an "= n" would give that member one more than the member above it, or 0 when it is
            /// first.
            /// </summary>
            TASK_ID__REQD = 1,
            TASK_NOT_AVAILABLE = 2,
            USER_DOES_NOT_HAVE_SECURITY_RIGHTS_TO_CREATE_PRECEDING = 3,
            USER_DOES_NOT_HAVE_SECURITY_RIGHTS_TO_CREATE_SUBSEQUENT = 4,
            INVALID_LINK_TYPE_ADDING_TASK_DOC_SUMMARY_TASK = 5,
            CLOSED_TASK_CANNOT_HAVE_PRECEDING = 6,
            SKIP_TASK_CANNOT_HAVE_PRECEDING = 7,
            CANNOT_ADD_MUTIPLE_DOCUMENT_GENOKEY_PRECEDING = 8,
            RITEM_DOCUMENT_NOT_AVAILABLE = 9,
            CORRESPONDENCE_DOCUMENT_CANNOT_BE_LINKED = 10,
            RITEM_TASK_NOT_AVAILABLE = 11,
            RITEM_PART_NOT_AVAILABLE = 12,
            RITEM_BOM_NOT_AVAILABLE = 13,
            RITEM_MOM_ITEM_NOT_AVAILABLE = 14,
            INVALID_RELATED_ITEM_TYPE = 15,
            RELATION_ALREADY_EXISTS = 16,
            REUSABLE_WORKFLOW = 17,
            RITEM_DOC_GENO_KEY_CANT_MODIFY = 18,
            RITEM_DOC_NO_CANT_MODIFY = 19,
            RITEM_SHEET_NO_CANT_MODIFY = 20,
            RITEM_CLIENT_DOC_NO_CANT_MODIFY = 21,
            RITEM_VENDOR_DOC_NO_CANT_MODIFY = 22,
            DOCUMENT_IS_CURRENTLY_ADDED_IN_OTHER_TASK = 23,
            RITEM_APR_REQ_CODE_CANT_MODIFY = 24,
            RITEM_SYSTEM_ID_CANT_MODIFY = 25,
            RECEPIE_TASK_RECEPIE_VALIDATION = 26,
            SUMMARY_TASK_CANNOT_BE_PRECEDING = 27,
            CANNOT_ADD_PRECEDING_CONNECTION_TO_INDIRECT_SUCCESSOR = 28,
            WEIGHTAGE_NOT_NEGATIVE = 29,
            ERR_TASK_ID_NOT_AVAILABLE = 30,
            CANNOT_ADD_RELATED_TO_CLOSED_SUMMARY_TASK = 31,
            /// <summary>
            /// TASK runs without gaps from 1 to 32, so Enum.IsDefined holds for each int in that
            /// range and for none outside it.
            /// </summary>
            ERR_TASK_CREATE_EX = 32,
        }

        /// <summary>DBERROR numbers.</summary>
        public enum DBERROR
        {
            /// <summary>
            /// This is the only member. default(DBERROR) is 0, which names nothing, so a field of
            /// this type left unset does not read as DB_ERR.
            /// </summary>
            DB_ERR = 1,
        }

        /// <summary>WORKFLOW numbers.</summary>
        public enum WORKFLOW
        {
            /// <summary>
            /// Like DBERROR, this is a one-member group holding 1; an unset WORKFLOW value is 0,
            /// and ToString gives "0".
            /// </summary>
            TASK_AND_LINKED_OBJECT_MUST_USE_SAME_WORKFLOW = 1,
        }

        /// <summary>DOCUMENT numbers.</summary>
        public enum DOCUMENT
        {
            /// <summary>
            /// Casting to another group keeps the number but not its meaning:
            /// (Documents)DOCUMENT.INVALID_DOCUMENT_STATUS becomes Documents.UnableToFetch, since
            /// both hold 1.
            /// </summary>
            INVALID_DOCUMENT_STATUS = 1,
        }

        /// <summary>BizLogicModules: the modules of the business classes.</summary>
        public static class BizLogicModules
        {
            /// <summary>
            /// A const of enum type rather than int: it holds the Modules value ChangeManagement
            /// itself, and because it is constant it can stand in a switch case or an attribute
            /// argument.
            /// </summary>
            public const Wrench_Shared.CEnumerator.Modules CCHANGEMANAGEMENT = Wrench_Shared.CEnumerator.Modules.ChangeManagement;
            public const Wrench_Shared.CEnumerator.Modules CUSERMANAGE = Wrench_Shared.CEnumerator.Modules.UserManagement;
        }

        /// <summary>BizMessage numbers.</summary>
        public enum BizMessage
        {
            MeetingNotFound = 1,
            MeetingClose = 2,
            GetMeetingRoomsOfManager = 3,
            MeetingNotByRoomManager = 4,
            CaughtException = 5,
            UpdateMeetingHeaderStatus = 6,
            UpdateDirectoryMemberCode = 7,
            GetMeetingHeader = 8,
            ValidateMeetingOnProcess = 9,
            GetMeetingCancelledUsers = 10,
            UpSetMeetingCancelledUsers = 11,
            GetDirectoryKeyAndCodeOfLoginName = 12,
            UpdateMeetingDirectoMemberStatus = 13,
            GetMeetingParticipantIncompletedMembers = 14,
            MeetingAlreadyCompleted = 15,
            /// <summary>
            /// 30209 sits outside the 1-15 run before it, and 16 has no member here, so
            /// Enum.GetName(typeof(BizMessage), 16) returns null. Unauthorised and
            /// MeetingParticipantNotFound keep 17 and 18 because their numbers are explicit.
            /// </summary>
            GetResponsiblePersons = 30209,
            Unauthorised = 17,
            MeetingParticipantNotFound = 18,
        }

        /// <summary>CHANGE_PROPOSAL numbers.</summary>
        public enum CHANGE_PROPOSAL
        {
            /// <summary>
            /// Only 1 is defined; (CHANGE_PROPOSAL)2 is still a legal value, and ToString prints it
            /// as "2".
            /// </summary>
            ERR_CR_CREATE = 1,
        }

        /// <summary>CMsgCodes numbers.</summary>
        public enum CMsgCodes
        {
            ValidationFailureIncompleteData = 1,
            CatchException = 2,
        }

        /// <summary>CUTIL_MESSAGES numbers.</summary>
        public enum CUTIL_MESSAGES
        {
            SYSTEM_ID_EXIST = 1,
            EMPTY_SYSTEM_ID = 2,
            USAGE_ERROR = 3,
            INVALID_OBJ_TYPE = 4,
            INVALID_OBJECT_ID = 5,
        }

        /// <summary>Categories: the modules of the business classes.</summary>
        public static class Categories
        {
            /// <summary>
            /// Names a Modules value under another label, so Categories.RiskConsequenseAnalysis ==
            /// Modules.RiskManagement yields true.
            /// </summary>
            public const Wrench_Shared.CEnumerator.Modules RiskConsequenseAnalysis = Wrench_Shared.CEnumerator.Modules.RiskManagement;
        }

        /// <summary>CommonMessages numbers.</summary>
        public enum CommonMessages
        {
            INPUT_PARAMETERS_INSUFFICIENT = 1,
            NODATA_FOUND = 2,
            CATCH_EXCEPTION = 3,
            /// <summary>
            /// After 1-3 the group jumps to 20198-20200. These are the three numbers right after
            /// Utility's 20193-20197 in this class, so the two runs do not overlap.
            /// </summary>
            EXCEPTION = 20198,
            MANDATORY_DATA_MISSING = 20199,
            UNKNOWN_EXCEPTION = 20200,
        }

        /// <summary>CommonMsgConstants numbers (PROJECT messages beside ProjectMsgConstants 1-9, which CProjects.ReleaseProject reads from the same module).</summary>
        public enum CommonMsgConstants
        {
            /// <summary>
            /// Starting at 10 keeps these clear of ProjectMsgConstants' 1-9 in the module both are
            /// read from. A project message given 10 or 11 would share a number with one of these
            /// there.
            /// </summary>
            STR_ERR_UNSUCCESSFUL = 10,
            STR_REQUEST_IS_NOT_VALID = 11,
        }

        /// <summary>DATABASE numbers.</summary>
        public enum DATABASE
        {
            RECORD_MISSING = 1,
        }

        /// <summary>Documents numbers.</summary>
        public enum Documents
        {
            UnableToFetch = 1,
            PdfConversionNotDefined = 2,
            Missing = 3,
            UnknownID = 4,
            CannotReplicate = 5,
        }

        /// <summary>ENUM_WFENGINE numbers.</summary>
        public enum ENUM_WFENGINE
        {
            /// <summary>
            /// Numbered 1-6 without gaps. Because the numbers are explicit, a member inserted
            /// between two others needs a number of its own rather than shifting the rest.
            /// </summary>
            INVALIDARGUMENT = 1,
            WFNOTEXISTOBJECTNOTACTIVE = 2,
            WFTASKAPPROVALSTATUSCODENOTAVALIABLE = 3,
            WFSUPERSEDEDTASKFLUSHINFO = 4,
            WFFLUSHFAILEDCHECKINDOCSEXISTS = 5,
            WFFLUSHFAILEDCHECKOUT = 6,
        }

        /// <summary>ERRORCODES numbers.</summary>
        public enum ERRORCODES
        {
            // 1 is the exception text CWorkBreakdownStructure.GetChildTaskList also asks of WBS: this one takes a number of its own.
            MISSINGINPUT = 5,
            /// <summary>
            /// With MISSINGINPUT at 5, the group covers 2-5 and leaves 1 unnamed, so
            /// Enum.IsDefined(typeof(ERRORCODES), 1) is false.
            /// </summary>
            INVALIDTASK = 2,
            OPERATIONFAILED = 3,
            MISSINGINPUTTABLE = 4,
        }

        /// <summary>ErrorCode numbers.</summary>
        public enum ErrorCode
        {
            /// <summary>
            /// Runs 1-6. ErrorCode and ERRORCODES differ only in letter case, which C# treats as
            /// two separate types.
            /// </summary>
            PROGRAM_INPUT = 1,
            GROUP_UNAVAILABLE = 2,
            DP_ADMIN_USER_ONLY = 3,
            Exceptions = 4,
            INVALID_INPUT_DOC_STRUCTURE = 5,
            SEC_PROPERTY_UNAVAILABLE = 6,
        }

        /// <summary>GENERAL numbers.</summary>
        public enum GENERAL
        {
            INVALID_INPUT_OBJECT = 1,
            SYSTEM_ERROR = 2,
        }

        /// <summary>Languages numbers.</summary>
        public enum Languages
        {
            /// <summary>
            /// ENGLISH is the only language defined; 0, the default of the type, has no member.
            /// </summary>
            ENGLISH = 1,
        }

        /// <summary>MESSAGE numbers.</summary>
        public enum MESSAGE
        {
            FAIL_OBJECT_ID_NULL = 1,
            FAIL_NON_CONFORMANCE_QUALITY_NULL = 2,
            FAIL_NON_CONFORMANCE_GROUP_QUALITY_NULL = 3,
            FAIL_USER_DOES_NOT_HAVE_NECESSARY_SECURITY = 4,
            FAIL_PROEJCT_RISK_ASSESSMENT_NULL = 5,
            FAIL_RISK_NULL = 6,
            FAIL_VENDOR_MANAGEMENT_NULL = 7,
            FAIL_VENDOR_REGISTRATION_PROJECT_CONFIDENTIALITY_NULL = 8,
            FAIL_USER_NULL = 9,
            AUTHORIZATION_PROJECT_LEVEL = 10,
            FAIL_USER_NOT_SUBSCRIBED = 11,
        }

        /// <summary>MSG numbers.</summary>
        public enum MSG
        {
            DS_IS_EMPTY = 1,
            INVALID_INPUT = 2,
            APPLICATION_EXCEPTION = 3,
            TRAIL_EXPIRED_GENERATE_PDF = 4,
            LICENSE_EXPIRED_GENERATE_PDF = 5,
            DOCUMENT_HAS_BEEN_CHECKED_OUT = 6,
            NO_RECORDS_RETURNED = 7,
        }

        /// <summary>MeetingDirectoryMemberStatus numbers.</summary>
        public enum MeetingDirectoryMemberStatus
        {
            /// <summary>
            /// Cancelled is 1 and ResvTakenPlace is 2; an unset value reads 0, which is neither.
            /// </summary>
            Cancelled = 1,
            ResvTakenPlace = 2,
        }

        /// <summary>MeetingStatusCode numbers.</summary>
        public enum MeetingStatusCode
        {
            /// <summary>
            /// Each member takes its number from Wrench_Shared.CEnumerator.MeetingStatus through an
            /// (int) cast, which is a constant expression. Open equals (int)MeetingStatus.Saved, so
            /// casting a MeetingStatus to MeetingStatusCode maps Saved to Open. A renumbering in
            /// Wrench_Shared carries over when this class is rebuilt.
            /// </summary>
            Open = (int)Wrench_Shared.CEnumerator.MeetingStatus.Saved,
            Scheduled = (int)Wrench_Shared.CEnumerator.MeetingStatus.Scheduled,
            Completed = (int)Wrench_Shared.CEnumerator.MeetingStatus.Completed,
        }

        /// <summary>MessageID numbers.</summary>
        public enum MessageID
        {
            /// <summary>
            /// Runs 1-24 without gaps. ValueCanNotModifyInBac through ValueCanNotModifyInBuac take
            /// 6-12, and the unqualified ValueCanNotModify follows them at 13.
            /// </summary>
            InvalidInput = 1,
            UnknownTask = 2,
            TaskNotInBaseline = 3,
            CustomPropertiesMetadataFetchFailed = 4,
            CheckoutUserCheck = 5,
            ValueCanNotModifyInBac = 6,
            ValueCanNotModifyInFbac = 7,
            ValueCanNotModifyInEac = 8,
            ValueCanNotModifyInLac = 9,
            ValueCanNotModifyInCdac = 10,
            ValueCanNotModifyInCaac = 11,
            ValueCanNotModifyInBuac = 12,
            ValueCanNotModify = 13,
            FetchDataFailed = 14,
            ActualFinishDateLessThanServerDate = 15,
            StartDateLessThanFinishDate = 16,
            ValueMismatch = 17,
            PriorityNotDefinedToAssign = 18,
            LoginUserHasNotApprovalRightsFortaskType = 19,
            LoginUserHasNotApprovalRightsForSummaryReviewSheetAcrivity = 20,
            LoginUserHasNotApprovalRightsForReviewSheet = 21,
            MandatoryCustomPropertiesNotUpdated = 22,
            InvalidDOCNO = 23,
            ErrorMessage = 24,
        }

        /// <summary>MessageIndex numbers.</summary>
        public enum MessageIndex
        {
            PARAMETER_NULL = 1,
            REGISTRATION_INDEXID_NOT_EXIST_IN_TABLE = 2,
            REGISTRATION_TEMPLATE_NOT_EXIST = 3,
            REGISTRATION_TEMPLATE_PROPERTY_NOT_EXIST = 4,
            ERROR_IN_FUNCTION = 5,
            REGISTRATION_ATTACHMENT_CONTENT_NOT_EXIST = 6,
            REGISTRATIONFILE_SIZE_EXCEEDED = 7,
            REGISTRATIONFILECOUNT_SIZE_EXCEEDED = 8,
        }

        /// <summary>Messages numbers.</summary>
        public enum Messages
        {
            /// <summary>
            /// Messages (1-41) and MESSAGE (1-11) are separate groups, and both start at 1. The
            /// same int therefore names different members: 1 is PARAMETERS_ARE_EMPTY here and
            /// FAIL_OBJECT_ID_NULL in MESSAGE.
            /// </summary>
            PARAMETERS_ARE_EMPTY = 1,
            PROJECT_DETAILS_MISSING = 2,
            WBS_REQUIREDLIST_MISSING = 3,
            USER_NOT_ALLOWED_TO_UPDATE_HOLIDAY = 4,
            INVALID_BOOKING_DATE = 5,
            ACITIVITY_INVALID = 6,
            ROLE_DISCIPLINE_RESOURCE = 7,
            DISCPLINE_INVALID = 8,
            GROUP_INVALID = 9,
            SELECT_OVERTIME_RECORD = 10,
            WBS_RESOURCE_ACTIVITY_CANNOT_BE_EMPTY = 11,
            WBS_RESOURCE_DISCIPLINE_CANNOT_BE_EMPTY = 12,
            WBS_RESOURCE_ACTUAL_DATE_CANNOT_BE_EMPTY = 13,
            WBS_RESOURCE_ACTUAL_DURATION_CANNOT_BE_EMPTY = 14,
            GENERAL_EXCEPTION_MESSAGE = 15,
            LINK_NAME_VALIDATION = 16,
            DATAABSENCE_DOC_STATUS = 17,
            DOC_STATUS_NOT_DRAFT = 18,
            PROGRAM_FAILURE = 19,
            USER_NOT_CREATOR_QTS = 20,
            USER_NOT_CREATOR_HANDOVER_SCORECARD = 21,
            ERROR_DOCUMENT_CONFIG = 22,
            COLUMN_MAPPING_ATTACHEMNT_EXISTS = 23,
            DOCUMENTS_EXCEPTION = 24,
            ATTACH_REVISION_MISSING = 25,
            DOCUMENTS_FILE_NOT_ATTACHED = 26,
            DOC_ALREADY_CHECKOUT = 27,
            DOC_DOES_NOT_EXIST = 28,
            EXT_ATTACHMENT_IS_NOT_APPLICABLE = 29,
            EXT_TRANSM_MANDATORY = 30,
            FILETYPE_RESTRICTED_FROM_INSERT_IN_SOURCESYSTEM = 31,
            FILE_ALREADY_LINKED = 32,
            FILE_EXTENSION_NOT_MATCHED = 33,
            FILE_RESTRICTED_AND_CANNOT_UPLOAD = 34,
            IR_ALREADY_EXISTS_INSERTION_BLOCKED = 35,
            METHOD_PARAMETER_MISSING = 36,
            NOT_CHECKEDOUT = 37,
            PROGRAM_FAILURE_CHK_BLOCKED = 38,
            REVISION_INDEX_WRONG = 39,
            REVISION_IS_NOT_ALLOWED = 40,
            TRANSMITTAL_DATE_MANDATORY = 41,
        }

        /// <summary>MsgCategory numbers.</summary>
        public enum MsgCategory
        {
            Input = 1,
            ERROR = 2,
        }

        /// <summary>MsgRetriverReg numbers.</summary>
        public enum MsgRetriverReg
        {
            /// <summary>
            /// The only member holds 9, so 1-8 have no name in this group, and
            /// default(MsgRetriverReg) is 0.
            /// </summary>
            RBASED_INVALID_PROCESS_ID = 9,
        }

        /// <summary>Operation numbers.</summary>
        public enum Operation
        {
            INVALID_PARAM = 1,
            SQL_ERROR_EXECUTION_FAILED = 2,
        }

        /// <summary>PROCESS_CHANGE_MANAGEMENT numbers.</summary>
        public enum PROCESS_CHANGE_MANAGEMENT
        {
            ERR_INVALID_INPUT_XML = 1,
            ERR_FAST_TRACK = 2,
            ERR_CREATE_CR = 3,
        }

        /// <summary>ProjectMsgConstants numbers.</summary>
        public enum ProjectMsgConstants
        {
            STR_RELEASE_BY_PROJECTS_NO_INPUT_PASSED = 1,
            STR_ERR_RELEASE_BY_PROJECTS_THIS_PROJECT_IS_NOT_AVAILABLE_TO_RELEASE = 2,
            STR_ERR_RELEASE_BY_PROJECTS_CAN_NOT_READ_IS_LINE_ITEM_MANDATORY_SETTING = 3,
            STR_ERR_RELEASE_BY_PROJECTS_ADD_ATLEAST_ONE_LINE_ITEM = 4,
            STR_ERR_RELEASE_BY_PROJECTS_CAN_NOT_READ_REOPEN_REASON_SETTING = 5,
            STR_ERR_RELEASE_BY_PROJECTS_THIS_PROJECT_CAN_NOT_REALESE = 6,
            STR_ERR_MANAGE_SERVER_CONFIGURATION_NO_SERVERS_FOUND_WITH_GIVEN_SERVER_IDS = 7,
            STR_ERR_MANAGE_SERVER_CONFIGURATION_FEW_SERVERS_FOUND_ONLY_WITH_GIVEN_SERVER_IDS = 8,
            /// <summary>
            /// This is the last project number. 10 and 11 of the same module are taken by
            /// CommonMsgConstants, so the next free number there is 12.
            /// </summary>
            STR_ERR_MANAGE_SERVER_CONFIGURATION_SERVER_ID_SENT_MORE_THAN_ONCE = 9,
        }

        /// <summary>RISK_MANAGEMENT numbers.</summary>
        public enum RISK_MANAGEMENT
        {
            MOVE_RISK_SLAME = 1,
            RISK_SL_NO_MUST_GT_ONE = 2,
            RISK_SL_NO_MUST = 3,
            CANT_CREATE_RISK_RESPONSE = 4,
            CANT_REMOVE_RESPONSE = 5,
        }

        /// <summary>SystemMessage numbers.</summary>
        public enum SystemMessage
        {
            EXCEPTION_ERROR = 1,
        }

        /// <summary>Task numbers.</summary>
        public enum Task
        {
            // CDocument.CheckReplicationAllowed gives it with IDocuments, where Documents.UnableToFetch holds 1: a number of its own.
            ExceptionOccurredDetail = 6,
        }

        /// <summary>UPDATE numbers.</summary>
        public enum UPDATE
        {
            DELETE_FAILURE = 1,
        }

        /// <summary>UserType numbers.</summary>
        public enum UserType
        {
            /// <summary>
            /// Administrator, though declared last, holds 0, which makes it default(UserType). A
            /// UserType field never assigned, or new UserType(), equals Administrator.
            /// </summary>
            HumanTasker = 1,
            UserManager = 2,
            // The meeting's administrator is its organiser (Meeting.MeetingUser.Organizer 0), who creates and schedules it.
            Administrator = 0,
        }

        /// <summary>Utility numbers.</summary>
        public enum Utility
        {
            METHOD_ARGUMENT_NULL = 1,
            /// <summary>
            /// Utility jumps from 1 to the consecutive run 20193-20197, so
            /// UTILITY_UNAUTHORIZED_LINK_DELETION is 20197 and CommonMessages picks up at 20198.
            /// </summary>
            UTILITY_INPUT_NOT_SUPPLIED = 20193,
            UTILITY_REMOVE_LINK_FAILED = 20194,
            UTILITY_EXCEPTION = 20195,
            UTILITY_LINK_AUTH = 20196,
            UTILITY_UNAUTHORIZED_LINK_DELETION = 20197,
        }

        /// <summary>enumDefectMgmt numbers.</summary>
        public enum enumDefectMgmt
        {
            /// <summary>
            /// Numbered 1-17 without gaps, with the general ERR_BL_GENERAL last at 17.
            /// </summary>
            MSG_BL_ISSUE_PROCESS_CANOT_BE_BLANK = 1,
            MSG_BL_ISSUE_INVALID_ILLEGAL = 2,
            MSG_ILLEGAL_STATUS_TRANSITION_DETAILED = 3,
            MSG_YOU_ARE_NOT_ALLOWED_SELECT_THIS_STATUS = 4,
            MSG_NOT_AUTH_TO_ADD_CLOSURE = 5,
            MSG_NOT_YOU_CLOSURE_USER = 6,
            MSG_NOT_AUTH_TO_ADD_RESOLUTION = 7,
            MSG_NOT_AUTH_TO_ADD_APPROVAL = 8,
            MSG_NOT_AUTH_TO_ADD_CLOSURE_FINAL_CLOSURE = 9,
            MSG_ISSUE_WITHOUT_APPROVER_STATUS_IS_NOT_ALLOWED = 10,
            MSG_ISSUE_WITHOUT_APPROVAL_DATE_ETC_STATUS_IS_NOT_ALLOWED = 11,
            MSG_ACTUAL_FINISH_DATE_GR8_THAN_CREATED_ON = 12,
            MSG_ACTUAL_FINISH_DATE_LESS_THAN_TODAY = 13,
            MSG_RECTIFICATION_STATUS_NOT_ALLOWED_SELECT_ISSUE_FOR_STATUS = 14,
            MSG_RECTIFICATION_REMARKS_NOT_ALLOWED_SELECT_ISSUE_FOR_STATUS = 15,
            MSG_IMAGES_ARE_NOT_ALLOWED_SELECT_ISSUE_FOR_STATUS = 16,
            ERR_BL_GENERAL = 17,
        }
    }
}
