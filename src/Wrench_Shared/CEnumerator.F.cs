using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>F_LINK values as the callers name them; spellings of one name are aliases.</summary>
        public enum F_LINK
        {
            ACCESS_LINK_FAILED = 7,
            CONDITION_ADDITIONAL_FILTER = 2,
            CONDITION_CREATED_BY_ME = 3,
            CONDITION_LINK_ID = 4,
            GET_LINK_DETAILS_FAILED = 5,
            GET_LINK_LIST_FAILED = 6,
        }

        /// <summary>FactoryOrder groups the enums below.</summary>
        public static class FactoryOrder
        {
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                NONE = 0,
            }
        }

        /// <summary>FailureMsg values as the callers name them; spellings of one name are aliases.</summary>
        public enum FailureMsg
        {
            ExceptionError = 1,
        }

        /// <summary>FalseTrue values as the callers name them; spellings of one name are aliases.</summary>
        public enum FalseTrue
        {
            // ValidateManageOrigin looks for the origin's default user among those not disabled (USERDISABLED 0, as 1 is disabled).
            False = 0,
        }

        /// <summary>FastTrackCR values as the callers name them; spellings of one name are aliases.</summary>
        public enum FastTrackCR
        {
            FAST_TRACK = 1,
        }

        /// <summary>FetchMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum FetchMode
        {
            AutoDraftToCorrespondenceUsers = 1,
            CollapseNoLimit = 2,
            ExpandByLimit = 3,
            ExpandNoLimit = 4,
            HeaderOnly = 5,
            PrimarySecondaryTertiary = 6,
            Refresh = 7,
            SentToMe = 8,
            MinimumProperties = 9,
            FetchAll = 10,
        }

        /// <summary>Field values as the callers name them; spellings of one name are aliases.</summary>
        public enum Field
        {
        }

        /// <summary>FieldDataType values as the callers name them; spellings of one name are aliases.</summary>
        public enum FieldDataType
        {
            Date = 1,
        }

        /// <summary>FieldLenValidationMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum FieldLenValidationMessages
        {
            // 1 is GeneralMessages.Exception, the caught failure CCost.UpdateChangeOrder reports in the same module: this refusal takes a number of its own.
            FileRequired = 2,
        }

        /// <summary>Fields values as the callers name them; spellings of one name are aliases.</summary>
        public enum Fields
        {
            BATCH_ID = 1,
            CHILD_FILE_ID = 2,
            CHILD_FILE_NAME = 3,
            CHILD_FILE_SOURCE_PATH = 4,
            DESCRIPTION = 5,
            EXTERNAL_REV_NO = 6,
            FILE_ID = 7,
            FILE_NAME = 8,
            FILE_PATH = 9,
            FILE_TYPE = 10,
            FILE_URL = 11,
            IDOC_ID = 12,
            INTERNAL_REV_NO = 13,
            IP_ADDRESS = 14,
            LCS_CODE = 15,
            LINK_FILE_NAME = 16,
            LOGIN_NAME = 17,
            LOG_TIME = 18,
            NATIVE_SERVER_ID = 19,
            NEXT_PACKAGE_SUB_ID = 20,
            OPERATION = 21,
            OPERATION_LOG_ID = 22,
            OPERATION_TYPE = 23,
            ORDER_ID = 24,
            ORDER_STATUS = 25,
            ORIGINAL_F_NAME = 26,
            PACKAGE_ID = 27,
            PARENT_FILE_ID = 28,
            PARENT_FILE_NAME = 29,
            PROCESS_ID = 30,
            PROJECT_ENQUIRY = 31,
            REV_NO_INDEX = 32,
            REV_SERIES_ID = 33,
            TRANS_CATEGORY = 34,
            TRANS_CATEGORY_DESC = 35,
            TRANS_DESCRIPTION = 36,
            TRANS_ID = 37,
            TRANS_REAMARKS = 38,
            TRANS_TYPE = 39,
            USER_REV_HISTORY = 40,
            VERSION_NO = 41,
        }

        /// <summary>Separator of the field names in a field list.</summary>
        public const string FieldSeparator = ",";

        /// <summary>FieldsObjectType values as the callers name them; spellings of one name are aliases.</summary>
        public enum FieldsObjectType
        {
            FIZ_IDCARDTAG = 1,
            FIZ_MAINORDER = 2,
            FIZ_ORGANIZATION = 3,
            FIZ_PERSONNEL = 4,
            FIZ_SPIN = 5,
            ORDERSTEP = 6,
            ORDERSTEP_JCF = 7,
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>File groups the enums below.</summary>
        public static class File
        {
            /// <summary>RevisionLogFileType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RevisionLogFileType
            {
                ARCHIVE = 1,
                FILE_REV = 2,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                GET_GENEALOGY = 1,
            }
        }
    }

    public partial class CEnumerator
    {

        /// <summary>File_Status values as the callers name them; spellings of one name are aliases.</summary>
        public enum File_Status
        {
            RECEIVED = 1,
        }

        /// <summary>File_Vault_Type values as the callers name them; spellings of one name are aliases.</summary>
        public enum File_Vault_Type
        {
            EDMS = 1,
            FILESYSTEM = 2,
        }

        /// <summary>FileAccessType values as the callers name them; spellings of one name are aliases.</summary>
        public enum FileAccessType
        {
            ucdbsDefault = 1,
        }

        /// <summary>FileIndex groups the enums below.</summary>
        public static class FileIndex
        {
            /// <summary>Fields values as the callers name them; spellings of one name are aliases.</summary>
            public enum Fields
            {
                CACHE_FILE_ID = 1,
                FILE_ID = 2,
                FILE_TYPE = 3,
                IS_ENCRYPTED = 4,
                RELATED_FILE_ID = 5,
            }
            /// <summary>Tables values as the callers name them; spellings of one name are aliases.</summary>
            public enum Tables
            {
                FILE_INDEX = 1,
            }
        }

        /// <summary>FileManager groups the enums below.</summary>
        public static class FileManager
        {
            /// <summary>DocumentTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocumentTypes
            {
                LINK_TO_EXISTING = 1,
            }
            /// <summary>FILE_MGMT_ERROR_CODES values as the callers name them; spellings of one name are aliases.</summary>
            public enum FILE_MGMT_ERROR_CODES
            {
                FILE_NATIVE_SERVER_ID_NOT_SET = 1,
                OBJECT_INPUT_EMPTY = 2,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                FULLCONTROL = 1,
            }
        }

        /// <summary>FileManagerMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum FileManagerMessages
        {
            ERROR_OCCURED = 1,
            INVALID_INPUT_PARAMETERS_PASSED = 2,
            UNABLE_TO_REPLACE_FILE = 3,
        }

        /// <summary>FileManagerObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum FileManagerObjectTypes
        {
            WRENCH_GENEALOGY = 1,
        }

        /// <summary>FileManagerSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum FileManagerSQLs
        {
            GET_CHECKOUT_INFO = 1,
            GET_OBJECT_LINKS = 2,
            UPDATE_STATUS = 3,
        }

        /// <summary>FileNamingLogic values as the callers name them; spellings of one name are aliases.</summary>
        public enum FileNamingLogic
        {
            DocumentFileId = 1,
            DocumentNoSheetNo = 2,
            DocumentNumber = 3,
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>FileOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum FileOperation
        {
            VIEW = 3,
        }
    }

    public partial class CEnumerator
    {

        /// <summary>Files groups the enums below and the numbers callers read from it directly.</summary>
        public static class Files
        {
            public const int CLEANED_UP = 1;
            /// <summary>FileMessageIDs values as the callers name them; spellings of one name are aliases.</summary>
            public enum FileMessageIDs
            {
                ZENDAVO_BIZ_SQL_GET_USER_COUNT = 1,
                ZENDAVO_MSG_TRANS_MAIL_DETAILS_NOT_MASTER = 2,
            }
        }

        /// <summary>FileStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum FileStatus
        {
            YES = 1,
        }

        /// <summary>FileSystemFolderType values as the callers name them; spellings of one name are aliases.</summary>
        public enum FileSystemFolderType
        {
            Archive = 1,
            Shared = 2,
            Source = 3,
            WIP = 4,
        }

        /// <summary>FileThumbnailIndex groups the enums below.</summary>
        public static class FileThumbnailIndex
        {
            /// <summary>Tables values as the callers name them; spellings of one name are aliases.</summary>
            public enum Tables
            {
                FILE_THUMBNAIL_INDEX = 1,
            }
        }

        /// <summary>FileType values as the callers name them; spellings of one name are aliases.</summary>
        public enum FileType
        {
            Document = 1,
            IO_Document = 2,
        }

        /// <summary>FileVault values as the callers name them; spellings of one name are aliases.</summary>
        public enum FileVault
        {
            RANSOM = 1,
            SYSTEM = 2,
        }

        /// <summary>FilingManager values as the callers name them; spellings of one name are aliases.</summary>
        public enum FilingManager
        {
        }

        /// <summary>FilterCondition values as the callers name them; spellings of one name are aliases.</summary>
        public enum FilterCondition
        {
            ACTIVE_NON_SUMMARY = 1,
            ADDITIONAL_CONDITION = 2,
            AHEAD_BEHIND_SCHEDULE = 3,
            FORECAST_BEHIND_SCHEDULE = 4,
            ON_SCHEDULE = 5,
            OVERDUE = 6,
            PLANNED_SUMMARY = 7,
            TASK_SELECTION = 8,
        }

        /// <summary>Finance groups the enums below.</summary>
        public static class Finance
        {
            /// <summary>MessageIndices values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageIndices
            {
                MSGIDX_ERR_FIN_INVALID_TABLE_COUNT = 1,
            }
        }

        /// <summary>Financial values as the callers name them; spellings of one name are aliases.</summary>
        public enum Financial
        {
        }

        /// <summary>FIZMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum FIZMessages
        {
            Error = 1,
            InvalidParameters = 2,
        }

        /// <summary>Flag values as the callers name them; spellings of one name are aliases.</summary>
        public enum Flag
        {
            TRUE = 1,
        }

        /// <summary>FlexiFlag values as the callers name them; spellings of one name are aliases.</summary>
        public enum FlexiFlag
        {
            NO = 1,
            YES = 2,
        }

        /// <summary>FolderProperty values as the callers name them; spellings of one name are aliases.</summary>
        public enum FolderProperty
        {
            CUSTOMLOV_INFO = 1,
            DETAILS = 2,
            FILTER = 3,
            HEADER = 4,
            OBJECTS = 5,
            PUBLISHED_GROUPS = 6,
            PUBLISHED_ORDER = 7,
            PUBLISHED_ORDER_ORIGIN = 8,
            PUBLISHED_USERS = 9,
            RULE_INFO = 10,
            SYS_PUBLISHER = 11,
        }

        /// <summary>FolderRuleExtendMsgs values as the callers name them; spellings of one name are aliases.
        /// ValidateMangePersonalFolderRule (CPersonalFolder.ValidateMangePersonalFolderRule) reads these, FolderRuleSystemCriteriaMsg and RuleMessage as
        /// PERSONAL_FOLDER message numbers: each refusal has a number of its own.</summary>
        public enum FolderRuleExtendMsgs
        {
            InvalidSystemCriteriaToExtend = 5,
        }

        /// <summary>FolderRuleSystemCriteriaMsg values as the callers name them; spellings of one name are aliases.</summary>
        public enum FolderRuleSystemCriteriaMsg
        {
            InvalidSubFolderCriteriaToUpdate = 4,
        }

        /// <summary>FolderRuleType values as the callers name them; spellings of one name are aliases.</summary>
        public enum FolderRuleType
        {
            Regular = 1,
            RuleProperty = 2,
        }

        /// <summary>FolderType values as the callers name them; spellings of one name are aliases.</summary>
        public enum FolderType
        {
            ARCHIVED = 1,
            BAU_OFF_PARA = 2,
            CONTACTS = 3,
            CORRESPONDENCE = 4,
            DOCMGR = 5,
            ISSUE_HISTORY = 6,
            MATERIAL = 7,
            MESSAGES = 8,
            MINUTES = 9,
            PROJECT = 10,
            TASK_DETAILS = 11,
            TRANSMITTAL = 12,
            TRANSMITTAL_HISTORY = 13,
            VENDOR = 14,
            WBS = 15,
        }

        /// <summary>FollowUpStatus values as the callers name them; spellings of one name are aliases. DOC_CORRESPONDENCE.FOLLOWUP_STATUS
        /// as Release writes it through ManageCorrespondenceFollowUp (Document.CorrespondenceFollowUp): CheckedIn takes its active,
        /// from-release branch (#1042), Closed is the due-date stop it writes with today's date, as that branch does.</summary>
        public enum FollowUpStatus
        {
            CheckedIn = Document.CorrespondenceFollowUp.FOLLOW_UP_ACTIVE,
            Closed = Document.CorrespondenceFollowUp.AUTO_STOP_FOLLOWING_DUE_DATE_PASSED,
        }

        /// <summary>Forms groups the enums below.</summary>
        public static class Forms
        {
            /// <summary>eMediaInfo values as the callers name them; spellings of one name are aliases.</summary>
            public enum eMediaInfo
            {
            }
        }

        /// <summary>FRAMEWORK values as the callers name them; spellings of one name are aliases.</summary>
        public enum FRAMEWORK
        {
            APP_INVALID_SETTINGS = 1,
        }

        /// <summary>FrameworkOperation values as the callers name them; spellings of one name are aliases.</summary>
        public enum FrameworkOperation
        {
            SubContractor = 1,
        }

        /// <summary>FSD values as the callers name them; spellings of one name are aliases.</summary>
        public enum FSD
        {
            FSDRestrictCondition = 1,
            FSDRestrictCondition_LinkedObjects = 2,
            FSDRestrictCondition_with_projIndependentDocs = 3,
            FSDRestrictCondition_with_projIndependentDocs_WBSId = 4,
            FSDRestrictCondition_with_WBSId = 5,
            FSDRestrictCondition_with_WBSLookup = 6,
        }

        /// <summary>FundamentalComponentType values as the callers name them; spellings of one name are aliases.</summary>
        public enum FundamentalComponentType
        {
            MailTemplate = 1,
            MailTemplateCustomProperties = 2,
            MailTemplateProperties = 3,
        }
    }
}
