/*
 * Other code reaches these numbers and strings as CSQLManager.X.Y; there are no methods and no
 * state, so there is no call order to keep. Enum members and int constants are the numbers, and
 * string constants are the names. Outside InputFields and SINGLE_QUOTES, each string's text is
 * exactly its own identifier. Const and enum values are copied into calling code when it compiles,
 * so a changed number or string reaches another assembly only after that assembly is rebuilt. The
 * using directive is for Wrench_Shared, whose CEnumerator.Modules enum types the two module
 * constants below.
 */
using Wrench_Shared;

namespace Wrench_SQLBank
{
    /// <summary>
    /// The numbers and names callers read as CSQLManager.X.Y: message and SQL bank numbers (enums, numbered in the
    /// order the callers name them), and table and column names (their own names). Declared in this base class so that
    /// `using static Wrench_SQLBank.CSQLManager` does not import them where a file means a type of the same name.
    /// </summary>
    public class CSQLManagerCodes
    {
        #region Constants

        /// <summary>
        /// These are plain int constants rather than enum members. They pass wherever an int is
        /// wanted without a cast, and the compiler will not stop a caller passing 2 from here where
        /// another list's 2 is meant.
        /// </summary>
        public const int cnGET_GENEALOGY_DETAILS = 1;
        public const int cnGET_GENEALOGY_LIST = 2;
        public const int cnGET_GENEALOGY_LIST_WITH_USER = 3;
        /// <summary>
        /// A one-character string holding the apostrophe. It is a string, not a char, so it joins
        /// other strings with + directly.
        /// </summary>
        public const string SINGLE_QUOTES = "'";
        /// <summary>
        /// These names sit at the top level, so CSQLManager.WBS_NAME needs no group prefix.
        /// PROCESS_ID, LOGIN_NAME, INPUT_MAIN, OBJECT_TYPE and OBJECT_ID have the same text as
        /// constants in nested groups below, and editing one copy leaves the others unchanged.
        /// </summary>
        public const string WBS_NAME = "WBS_NAME";
        public const string PROCESS_ID = "PROCESS_ID";
        public const string LOGIN_NAME = "LOGIN_NAME";
        public const string INPUT_MAIN = "INPUT_MAIN";
        public const string INPUT_MAIL_RECIPIENTS_INTERNAL = "INPUT_MAIL_RECIPIENTS_INTERNAL";
        public const string SUBJECT = "SUBJECT";
        public const string PRIORITY = "PRIORITY";
        public const string OPERATION_ID = "OPERATION_ID";
        public const string OBJECT_TYPE = "OBJECT_TYPE";
        public const string OBJECT_ID = "OBJECT_ID";
        public const string MESSAGE = "MESSAGE";
        public const string MAIL_MODE = "MAIL_MODE";
        public const string EXT_MAIL_TYPE = "EXT_MAIL_TYPE";

        #endregion

        /// <summary>BizLogicModules: the modules of the business classes.</summary>
        public static class BizLogicModules
        {
            /// <summary>
            /// A const of the Wrench_Shared enum type that holds
            /// CEnumerator.Modules.ChangeManagement. Because it is const, the value is fixed into
            /// each caller when the caller compiles.
            /// </summary>
            public const Wrench_Shared.CEnumerator.Modules CCHANGEMANAGEMENT = Wrench_Shared.CEnumerator.Modules.ChangeManagement;
        }

        /// <summary>Categories: the modules of the business classes.</summary>
        public static class Categories
        {
            /// <summary>
            /// The enum path is written in full because, inside Categories, the simple name
            /// RiskManagement would bind to this very field. This field is also a separate member
            /// from the enclosing class's enum RiskManagement.
            /// </summary>
            public const Wrench_Shared.CEnumerator.Modules RiskManagement = Wrench_Shared.CEnumerator.Modules.RiskManagement;
        }

        /// <summary>DOCCTRLSQLs numbers.</summary>
        public enum DOCCTRLSQLs
        {
            /// <summary>
            /// No enum in this class names the value 0, so default(T), or an unassigned field of
            /// any of these enum types, holds a number that has no member name.
            /// </summary>
            DOC_EG_02 = 1,
        }

        /// <summary>DatabaseTables names.</summary>
        public static class DatabaseTables
        {
            /// <summary>
            /// Two names that differ only in their last three letters. The compiler checks the
            /// constant's name but not the text inside it, so a slip in the string shows up only
            /// where the text is used.
            /// </summary>
            public const string ORDER_FILE_MATCHING_HDR = "ORDER_FILE_MATCHING_HDR";
            public const string ORDER_FILE_MATCHING_DTL = "ORDER_FILE_MATCHING_DTL";
        }

        /// <summary>DenyReplicationTable names.</summary>
        public static class DenyReplicationTable
        {
            /// <summary>
            /// The first name matches the group's wording, and the two server id names beside it
            /// are plain strings; the group adds no link between them.
            /// </summary>
            public const string DENY_REPLICATION_SERVER = "DENY_REPLICATION_SERVER";
            public const string DEST_SERVER_ID = "DEST_SERVER_ID";
            public const string SOURCE_SERVER_ID = "SOURCE_SERVER_ID";
        }

        /// <summary>DocumentTable names.</summary>
        public static class DocumentTable
        {
            /// <summary>
            /// ORDER_ID has the same text as Meeting.ORDER_ID in the Wrench_SQLBank.Meeting
            /// namespace. They are separate constants, so editing one does not change the other.
            /// </summary>
            public const string ORDER_ID = "ORDER_ID";
            /// <summary>
            /// ProjectDocumentTable.BLOCK_MANUAL_REPLICATION holds identical text, so either group
            /// gives the same string.
            /// </summary>
            public const string BLOCK_MANUAL_REPLICATION = "BLOCK_MANUAL_REPLICATION";
            public const string WRENCH_DRIVE_LETTER = "WRENCH_DRIVE_LETTER";
            public const string WRENCH_DRIVE_SHARED_PATH = "WRENCH_DRIVE_SHARED_PATH";
        }

        /// <summary>Documents numbers.</summary>
        public enum Documents
        {
            /// <summary>
            /// Values run 1 to 13 in declaration order with no gaps, so the next free number is 14.
            /// Because every value is explicit, reordering the lines changes no member's number.
            /// </summary>
            qGetFileNameReqLogic = 1,
            qfetchFileName = 2,
            qFetchDocTypeBlockorsuspendrepld = 3,
            qFetchManualReplcnstausForDoc = 4,
            qFetchManualReplcnstausForRevFile = 5,
            qFetchManualReplcnstausForPrint = 6,
            qFetchManualReplcnstausForForMSProject = 7,
            qFetchManualReplcnstausForMarkUpFile = 8,
            qFetchManualReplcnstausForMarkUpRevision = 9,
            qFetchManualReplcnstausForFileTransmittal = 10,
            qFetchManualReplcnstausForMarkUpTlstFile = 11,
            qFetchManualReplcnstausForMarkUpTransmittlBackup = 12,
            qFetchManualReplcnstausForMarkUpTrnsmttlAchmntBackup = 13,
        }

        /// <summary>ExecuteType numbers.</summary>
        public enum ExecuteType
        {
            /// <summary>
            /// Each value is explicit, so renaming a member keeps its number, while changing a
            /// number changes which entry that name stands for.
            /// </summary>
            CHECK_FOR_DUP_OBJECT_TYPE_LINK = 1,
            CHECK_FOR_DUP_ADD_OBJECT_TYPE_LINK = 2,
            CHK_WF_TEAM_STAGE_VALID = 3,
        }

        /// <summary>FIELDS names.</summary>
        public static class FIELDS
        {
            public const string APPROVER = "APPROVER";
            public const string SNAG_REF_NO = "SNAG_REF_NO";
            public const string PROCESS_ID = "PROCESS_ID";
            public const string FILE_ID = "FILE_ID";
            public const string SNAG_STATUS = "SNAG_STATUS";
            public const string NOTIFICATION_STATUS = "NOTIFICATION_STATUS";
            public const string SNAG_LOCATION = "SNAG_LOCATION";
            public const string PARENT_TASK_ID = "PARENT_TASK_ID";
        }

        /// <summary>Genealogy numbers.</summary>
        public enum Genealogy
        {
            /// <summary>
            /// The values are 1, 30213, 3, 4 and 5, and none repeats. Sorting by value, as
            /// Enum.GetValues does, puts GENOPARENTLIST last even though it is declared second.
            /// </summary>
            GENOLIST = 1,
            GENOPARENTLIST = 30213,
            DELETESTTNG = 3,
            INSERTSTTNG = 4,
            UPDTGNGEY = 5,
        }

        /// <summary>InputFields names.</summary>
        public static class InputFields
        {
            /// <summary>
            /// These identifiers drop the underscores that their text keeps: PROCESSID holds
            /// "PROCESS_ID" and ONDELAYEVENT holds "ON_DELAY_EVENT". A search for the identifier
            /// PROCESS_ID will therefore not find this group.
            /// </summary>
            public const string PROCESSID = "PROCESS_ID";
            public const string LOGINNAME = "LOGIN_NAME";
            public const string ONEVENT = "ON_EVENT";
            public const string BEFOREEVENT = "BEFORE_EVENT";
            public const string AFTEREVENT = "AFTER_EVENT";
            public const string ONDELAYEVENT = "ON_DELAY_EVENT";
            public const string NOTIFICATIONID = "NOTIFICATION_ID";
            public const string RULEID = "RULE_ID";
        }

        /// <summary>PARAMETER_FIELD_NAME names.</summary>
        public static class PARAMETER_FIELD_NAME
        {
            /// <summary>
            /// Fourteen names in alphabetical order. LAST_EDITED_BY and LAST_EDITED_ON recur in
            /// Parameter, and OBJECT_ID and OBJECT_TYPE recur at the top level, with the same text.
            /// </summary>
            public const string BOQ_ID = "BOQ_ID";
            public const string BOQ_ITEM_ID = "BOQ_ITEM_ID";
            public const string BOQ_ITEM_TYPE = "BOQ_ITEM_TYPE";
            public const string BOQ_PARENT_ITEM_ID = "BOQ_PARENT_ITEM_ID";
            public const string CREATED_BY = "CREATED_BY";
            public const string CREATED_ON = "CREATED_ON";
            public const string DESCRIPTION = "DESCRIPTION";
            public const string LAST_EDITED_BY = "LAST_EDITED_BY";
            public const string LAST_EDITED_ON = "LAST_EDITED_ON";
            public const string LEVEL = "LEVEL";
            public const string LINK_TYPE = "LINK_TYPE";
            public const string OBJECT_ID = "OBJECT_ID";
            public const string OBJECT_TYPE = "OBJECT_TYPE";
            public const string QTY = "QTY";
        }

        /// <summary>Parameter names.</summary>
        public static class Parameter
        {
            /// <summary>
            /// Parameter and PARAMETER_FIELD_NAME are separate classes whose names differ only in
            /// case and underscores. Both carry LAST_EDITED_BY and LAST_EDITED_ON with identical
            /// text, so using either gives the same string.
            /// </summary>
            public const string PREQUALIFICATION_REF_NO = "PREQUALIFICATION_REF_NO";
            public const string PREQUALIFICATION_DESCR = "PREQUALIFICATION_DESCR";
            public const string TEMPLATE_ID = "TEMPLATE_ID";
            public const string SUBMISSION_DUE_DATE = "SUBMISSION_DUE_DATE";
            public const string LAST_EDITED_BY = "LAST_EDITED_BY";
            public const string LAST_EDITED_ON = "LAST_EDITED_ON";
            public const string PREQUALIFICATION_DTL_ID = "PREQUALIFICATION_DTL_ID";
            public const string PREQUALIFICATION_ID = "PREQUALIFICATION_ID";
            public const string VENDOR_ID = "VENDOR_ID";
            public const string STATUS = "STATUS";
        }

        /// <summary>ProjectDocumentTable names.</summary>
        public static class ProjectDocumentTable
        {
            /// <summary>
            /// This group holds a single name, whose text matches
            /// DocumentTable.BLOCK_MANUAL_REPLICATION.
            /// </summary>
            public const string BLOCK_MANUAL_REPLICATION = "BLOCK_MANUAL_REPLICATION";
        }

        /// <summary>Queries numbers.</summary>
        public enum Queries
        {
            /// <summary>
            /// Upper-case names such as GET_DOCNO_FROM_DTL_ID sit beside mixed-case ones such as
            /// GetTransmittalData. Casing has no effect on the values, which run 1 to 14 in order.
            /// </summary>
            GET_DOCNO_FROM_DTL_ID = 1,
            GET_EXT_DOP_ATT_STATUS = 2,
            GET_CNTRLCD_DOC_LINK_INFO_ONLY_CHK_APPLICABLE_FOR_PROJECT = 3,
            GET_LINKAGE_INFO = 4,
            GET_LATEST_DOC_DETAILS = 5,
            GET_LINKAGE_INFO_NO_VALIDATION = 6,
            GET_XL_TEMPLATE_COLUMN_MAPPING_ATTACHMENT = 7,
            GetTransmittalData = 8,
            GetTransDocDetails_DetachTran = 9,
            GetAddTransDocDetails = 10,
            GetDocumentInfoForIds = 11,
            GetTransmittalDataForMyTransToDoList = 12,
            GET_CNTRLCD_DOC_ID = 13,
            GET_ISLINK_COUNT_BY_NAME_REVID = 14,
        }

        /// <summary>QueryID numbers.</summary>
        public enum QueryID
        {
            /// <summary>
            /// QueryID (singular) and QueryIDs (plural, below) are different enum types whose
            /// numbers overlap. For example, 4 is GetAssignedLevels here but
            /// IU_DEL_ORDER_TRANSMITTAL_DOC_REFERENCE there.
            /// </summary>
            GetTaskDetails = 1,
            GetChildTasksByAnId = 2,
            GetActivityDetails = 3,
            GetAssignedLevels = 4,
            GetWFDetails = 5,
            GetWFforDocWithSheet = 6,
            IsDocAndSheetAvailable = 7,
            IsDocumentAvailable = 8,
            IsWBSCodeAvailable = 9,
            IfChildsWeightageAvailable = 10,
            BOQ_GET_BOQ_ITEMS_BALANCE = 11,
            IfBetaProgressRuleExist = 12,
            GetWFDetailsByID = 13,
            GetChecklistId = 14,
            GetChecklistDetails = 15,
            GetSystemIds = 16,
            GetAreaCodeIds = 17,
            GetAddlnProperties = 18,
            GetDocumentSheetRevisions = 19,
        }

        /// <summary>QueryIDs numbers.</summary>
        public enum QueryIDs
        {
            /// <summary>
            /// Values do not follow declaration order: the list opens 30217, 30216, 30215, then 4,
            /// 5, 28, 29, 8, so a member's number must be read from its own line. No value repeats,
            /// which keeps ToString and Enum.GetName unambiguous.
            /// </summary>
            IU_DEL_ORDER_TRANSMITTAL_TYPES_ALL = 30217,
            IU_DEL_ORDER_TRANSMITTAL_DOCS_BLKS = 30216,
            IU_DEL_ORDER_TRANSMITTAL_DOCS = 30215,
            IU_DEL_ORDER_TRANSMITTAL_DOC_REFERENCE = 4,
            IU_DEL_ORDER_TRANSMITTAL_FILES = 5,
            IU_DEL_ORDER_TRANSMITTAL_DOC_MARKUP = 28,
            IU_DEL_ORDER_TRANSMITTAL_DOC_RESERVE = 29,
            IU_DEL_ORDER_TRANSMITTAL_RELEASE_HISTORY = 8,
            IU_DEL_ORDER_TRANSMITTAL_DOC_SEAL = 9,
            COMMON_DEL_OUTGOING_MAIL_ADDRESS = 10,
            COMMON_DEL_OUTGOING_MAIL_ATTACH = 11,
            PRJ_GET_TRANSMITTALTYPE_BY_TRANSTYPECD = 12,
            IU_GET_ORDER_TRANSMITTAL_TYPES = 13,
            IU_UPD_ORDER_TRANSMITTAL_TYPES = 14,
            IU_DEL_ORDER_TRANSMITTAL_TYPE_MAIL_TMPL = 30218,
            IU_DEL_ORDER_TRANSMITTAL_AUTO_GEN_VALUES = 30214,
            IU_UPD_ORDER_TRANSMITTAL_AUTO_GEN_VALUES = 17,
            IU_DEL_ORDER_TRANS_DISTR_OPTIONS = 18,
            IU_DEL_ORDER_TRANS_TYPE_XCHANGE_ORIGIN = 19,
        }

        /// <summary>RiskManagement numbers.</summary>
        public enum RiskManagement
        {
            /// <summary>
            /// This enum shares its name with the const field Categories.RiskManagement. That field
            /// holds a Modules value, not one of these numbers.
            /// </summary>
            GET_RISK_CONSEQUENCES_BY_IDS = 1,
            GET_ID_AND_TIMESTAMP_FOR_CONSEQUENSE_ANALYSIS = 2,
        }

        /// <summary>SQL numbers.</summary>
        public enum SQL
        {
            /// <summary>
            /// The first nineteen members take 1 to 19 in declaration order, and the last four take
            /// 21 to 24.
            /// </summary>
            GET_VIEW_INFO = 1,
            DELETE_VIEW_USER_DEFAULTS_FOR_VIEW_ID = 2,
            DELETE_VIEW_VISIBILITIES_FOR_VIEW_ID = 3,
            UPDATE_VIEW_NONDEFAULT_EXCEPT_NEW_VIEW = 4,
            UPDATE_VIEWS = 5,
            REMOVE_VIEW_USER_DEFAULTS_IS_MODULE_DEFAULT = 6,
            TRANSFER_ASC_UTILITY_VIEW_IS_MODULE_DEFAULT = 7,
            TRANSFER_ASC_UTILITY_VIEW_IS_MODULE_DEFAULT_PERSONAL = 8,
            DELETE_VIEW_CRITERIA_KEY_VALUES = 9,
            DELETE_VIEW_CRITERIA = 10,
            ValidateXchangeEnabled = 11,
            ValidateXchangeTransmittalActive = 12,
            ValidateXchangePartiesSecureTransmittal = 13,
            ValidateXchangeEnrollmentSecureTransmittalByType = 14,
            SetCounterAndIdentifier = 15,
            USER_ID_FROM_LOGIN_NAME = 16,
            GET_LEAST_USED_SERVER_URL = 17,
            GET_LEAST_USED_SERVER_URL_BASED_ON_FILESIZE = 18,
            GET_PUBLISHSERVER_LIST = 19,
            /// <summary>
            /// This member holds 30219, and no member holds 20, so casting 20 to SQL yields a value
            /// with no name that ToString prints as "20".
            /// </summary>
            GET_PDF_SERVER_LICENSE_DETAILS = 30219,
            SELECT_VENDOR_REGISTRATION_LIST = 21,
            UPDATE_VENDOR_REGISTRATION_NOTIFICATION_POOL_REFRESH = 22,
            SELECT_VENDOR_REGISTRATION_NOTIFICATION_POOL_LIST = 23,
            CUSTOM_UI_VIEW_DTL = 24,
        }

        /// <summary>SQLActions numbers.</summary>
        public enum SQLActions
        {
            /// <summary>
            /// Numbered 1 to 6 in declaration order, so ChangeRiskResponsecution, declared last,
            /// has the highest value.
            /// </summary>
            GetRiskActionData = 1,
            GetRiskActionActioneeData = 2,
            UpdateRiskActionData = 3,
            CloseRiskActionGlobally = 4,
            UpdateActioneeRiskActionData = 5,
            ChangeRiskResponsecution = 6,
        }

        /// <summary>SQLBank numbers.</summary>
        public enum SQLBank
        {
            /// <summary>
            /// SQLBank, SQLIndex, SQLKeys, SQLs and SQL are five different enum types in this
            /// class. GetNCRProcessData here and GET_VIEW_INFO in SQL are both 1 and are told apart
            /// only by their type.
            /// </summary>
            GetNCRProcessData = 1,
        }

        /// <summary>SQLIndex numbers.</summary>
        public enum SQLIndex
        {
            /// <summary>
            /// The first four names have no prefix and the last six start with k. Numbering runs
            /// straight through both, 1 to 10.
            /// </summary>
            DELETE_REGISTRATION_TEMPLATE_PROPERTIES_LOV_BY_REGISTRATION_ID = 1,
            DELETE_REGISTRATION_TEMPLATE_PROPERTIES_BY_REGISTRATION_ID = 2,
            GET_START_HERE_TEMPLATE_PROPERTIES = 3,
            GET_SOWBOQ_FILE_SIZE_BASE_ON_REGISTRATION_ID = 4,
            kDeleteCOST_COMMITMENT_INVOICE_ATTACHMENTS = 5,
            kDeleteCOST_COMMITMENT_INVOICE_ATTACHMENTS_WITH_ID = 6,
            kDeleteCOST_COMMITMENT_INVOICE_REGISTER_WITH_ID = 7,
            kEditCOST_COMMITMENT_INVOICE_ATTACHMENTS_REMARKS = 8,
            kEditCOST_COMMITMENT_INVOICE_REGISTER = 9,
            kGetCommitmentInvoiceChildDetails = 10,
        }

        /// <summary>SQLKeys numbers.</summary>
        public enum SQLKeys
        {
            /// <summary>
            /// The first two members hold 30222 and 30221, and one member further down holds 30220.
            /// The rest take 3 to 19 by position, so this enum has no value 1, 2 or 12.
            /// </summary>
            GET_WBS_HUB = 30222,
            /// <summary>
            /// Sixteen ..._PROGRESSED_... entries pair PLANNED, FORECASTED, EARLY and LATE with
            /// TIME or COMPLETION progress, each with and without CONSIDERING_PROJECTED_PROGRESS (4
            /// × 2 × 2). UPDATE_PROJECTED_PROGRESS and GET_WBS close the list.
            /// </summary>
            GET_PLANNED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS_CONSIDERING_PROJECTED_PROGRESS = 30221,
            GET_FORECASTED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS_CONSIDERING_PROJECTED_PROGRESS = 3,
            GET_EARLY_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS_CONSIDERING_PROJECTED_PROGRESS = 4,
            GET_LATE_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS_CONSIDERING_PROJECTED_PROGRESS = 5,
            GET_PLANNED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS_CONSIDERING_PROJECTED_PROGRESS = 6,
            GET_FORECASTED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS_CONSIDERING_PROJECTED_PROGRESS = 7,
            GET_EARLY_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS_CONSIDERING_PROJECTED_PROGRESS = 8,
            GET_LATE_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS_CONSIDERING_PROJECTED_PROGRESS = 9,
            GET_PLANNED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS = 10,
            GET_FORECASTED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS = 11,
            GET_EARLY_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS = 30220,
            GET_LATE_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_TIME_PROGRESS = 13,
            GET_PLANNED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS = 14,
            GET_FORECASTED_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS = 15,
            GET_EARLY_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS = 16,
            GET_LATE_PROGRESSED_BASED_ON_SUBLEVEL_WITH_TASK_ID_FOR_COMPLETION_PROGRESS = 17,
            UPDATE_PROJECTED_PROGRESS = 18,
            GET_WBS = 19,
        }

        /// <summary>SQLs numbers.</summary>
        public enum SQLs
        {
            /// <summary>
            /// The first four members take 1 to 4. The rest jump to 20185 and stay consecutive
            /// through 20192, eight members after the jump.
            /// </summary>
            MasterDelete_PredefinedLov_Old_Delete = 1,
            MasterDelete_PredefinedLov_Old_Edit = 2,
            MasterValidateUpdate_LOVSetting = 3,
            BizLogic_Not_In_Users_Text = 4,
            ExtentPersonalFolderViewMode = 20185,
            ClearPersonalFolderStructureUserCache = 20186,
            ClearPersonalFolderStructureCache = 20187,
            GetParentFolderAccessUserDtls = 20188,
            GetPFFacilitySecurityDetail = 20189,
            GetPFDocumentSecurityDetail = 20190,
            GetPFInfopodSecurityDetail = 20191,
            GetPersonalFolderInfo = 20192,
        }

        /// <summary>ServerMstTable names.</summary>
        public static class ServerMstTable
        {
            /// <summary>
            /// SERVER_MST sits beside four other strings, and the group ties them together only by
            /// placement.
            /// </summary>
            public const string SERVER_MST = "SERVER_MST";
            public const string DISABLED = "DISABLED";
            public const string SERVER_ID = "SERVER_ID";
            public const string SERVER_TYPE = "SERVER_TYPE";
            public const string SERVER_VAULT_PATH = "SERVER_VAULT_PATH";
        }

        /// <summary>StandardFields names.</summary>
        public static class StandardFields
        {
            /// <summary>
            /// These strings share nothing with the Genealogy enum or the cnGET_GENEALOGY_ ints
            /// beyond their wording.
            /// </summary>
            public const string GENO_KEY = "GENO_KEY";
            public const string TASK_ID = "TASK_ID";
            public const string STAGE_ID = "STAGE_ID";
        }

        /// <summary>StoredProcedures numbers.</summary>
        public enum StoredProcedures
        {
            /// <summary>
            /// An enum, so callers get the int 1 under this name and no procedure text.
            /// </summary>
            PersonalFolderGetLoginName = 1,
        }

        /// <summary>SysConfigTable names.</summary>
        public static class SysConfigTable
        {
            /// <summary>
            /// SYS_CONFIG also appears in TableNames with identical text.
            /// </summary>
            public const string SYS_CONFIG = "SYS_CONFIG";
            public const string DISTRIBUTED_APP_SERVER = "DISTRIBUTED_APP_SERVER";
        }

        /// <summary>TABLE names.</summary>
        public static class TABLE
        {
            /// <summary>
            /// TABLE and TABLES differ by one letter and share no member name. Reaching for a name
            /// in the wrong group fails at compile time rather than giving a different string.
            /// </summary>
            public const string USER_MSTR = "USER_MSTR";
            public const string REPORT_OPERATION_LOG = "REPORT_OPERATION_LOG";
            public const string DISTRIBUTION_LIST_MSTR = "DISTRIBUTION_LIST_MSTR";
            public const string TYPE_MSTR = "TYPE_MSTR";
            public const string TYPE_MAIL_TEMP_DTLS = "TYPE_MAIL_TEMP_DTLS";
        }

        /// <summary>TABLES names.</summary>
        public static class TABLES
        {
            /// <summary>
            /// INPUT_MAIN is followed by seven SNAG_ names in this group.
            /// </summary>
            public const string INPUT_MAIN = "INPUT_MAIN";
            public const string SNAG_RESOLVE_USERS = "SNAG_RESOLVE_USERS";
            public const string SNAG_NOTIFICATION_USERS = "SNAG_NOTIFICATION_USERS";
            public const string SNAG_CLOSURE_USERS = "SNAG_CLOSURE_USERS";
            public const string SNAG_IMAGES = "SNAG_IMAGES";
            public const string SNAG_DOCS = "SNAG_DOCS";
            public const string SNAG_FILES = "SNAG_FILES";
            public const string SNAG_TASKS = "SNAG_TASKS";
        }

        /// <summary>TableNames names.</summary>
        public static class TableNames
        {
            /// <summary>
            /// A third table-name group beside TABLE and TABLES.
            /// </summary>
            public const string DP_LEVEL_DOC = "DP_LEVEL_DOC";
            public const string DOC_INFO = "DOC_INFO";
            public const string CONFIG_WBS = "CONFIG_WBS";
            public const string DP_LEVEL_TASK = "DP_LEVEL_TASK";
            public const string WBS_OBJECTS = "WBS_OBJECTS";
            public const string WF_TEAM_STAGE_DET = "WF_TEAM_STAGE_DET";
            public const string WF_RUN = "WF_RUN";
            public const string WF_TEAM_MST = "WF_TEAM_MST";
            public const string SYS_CONFIG = "SYS_CONFIG";
        }

        /// <summary>TransmittalSQLs numbers.</summary>
        public enum TransmittalSQLs
        {
            /// <summary>
            /// Numbered 1 to 6 in declaration order with no gaps.
            /// </summary>
            TRANSMITTAL_QUEUE_INFO = 1,
            TRANS_USERGROUP_USER_LA_ID = 2,
            TRANS_USERGROUP_LA_ID = 3,
            TRANSMITTAL_CREATEDBY_ID = 4,
            TRANSMITTAL_DISTRIBUTION_USER_ID = 5,
            TRANSMITTAL_PROJECT_ID = 6,
        }

        /// <summary>TuskSQLs numbers.</summary>
        public enum TuskSQLs
        {
            TUSK_GET_LOGIN_USER_DETAILS = 1,
        }

        /// <summary>Utility numbers.</summary>
        public enum Utility
        {
            /// <summary>
            /// VALIDATE takes 1, and the six delete entries take 20179 to 20184 in order.
            /// </summary>
            UTILITY_REMOVELINK_VALIDATE = 1,
            /// <summary>
            /// A member added after the last one without a value would take 20185 (previous + 1).
            /// SQLs.ExtentPersonalFolderViewMode also holds 20185, but in a different enum type.
            /// </summary>
            UTILITY_REMOVELINK_DELETEDOCUMENTLINKS = 20179,
            UTILITY_REMOVELINK_DELETEPHYSICALFILELINKS = 20180,
            UTILITY_REMOVELINK_DELETESEARCHRESULTDETAILS = 20181,
            UTILITY_REMOVELINK_DELETEJOINS = 20182,
            UTILITY_REMOVELINK_DELETESEARCHLITERALS = 20183,
            UTILITY_REMOVELINK_DELETETILELAYOUT = 20184,
        }

        /// <summary>enumDefectMgmt numbers.</summary>
        public enum enumDefectMgmt
        {
            /// <summary>
            /// A single member, 1, like DOCCTRLSQLs, SQLBank, StoredProcedures and TuskSQLs.
            /// </summary>
            SQL_DEFECTMGMT_GET_ISSUE_DETAILS_FOR_BYID = 1,
        }
    }
}
