using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumeratorBase
    {
        /// <summary>PersonalFolder groups the enums below.</summary>
        public static class PersonalFolder
        {
            /// <summary>Accessors values as the callers name them; spellings of one name are aliases.</summary>
            public enum Accessors
            {
                ANCESTORS = 1,
                GET_PARENT_FOLDER_DETAILS = 2,
                PUBLISH_GROUP = 3,
                PUBLISH_ORDER = 4,
                PUBLISH_ORDER_USERS = 5,
                PUBLISH_USER = 6,
            }
            /// <summary>CompanyOptions values as the callers name them; spellings of one name are aliases.</summary>
            public enum CompanyOptions
            {
                Department = 1,
                Public = 2,
            }
            /// <summary>Condition values as the callers name them; spellings of one name are aliases.</summary>
            public enum Condition
            {
                AND = 1,
                eCloseBracet = 2,
                eOpenBracet = 3,
                OR = 4,
            }
            /// <summary>CriteriaType values as the callers name them; spellings of one name are aliases.</summary>
            public enum CriteriaType
            {
                Internal = 1,
            }
            /// <summary>DocumentPersonalFolderSubType values as the callers name them; spellings of one name are aliases.</summary>
            public enum DocumentPersonalFolderSubType
            {
                ClientComments = 1,
                Comments = 2,
                Markups = 3,
                None = 0,
                RecycleBin = 4,
                ReferencedDocuments = 5,
                RelatedFiles = 6,
                Specter = 7,
                SquadCheckComments = 8,
            }
            /// <summary>DocumentSubType values as the callers name them (read as numbers with AsInteger()).</summary>
            public enum DocumentSubType
            {
                CONTRACT_INFO = 1,
                DELETED_ITEMS = 2,
                DISCIPLINE_INFO = 3,
                DOC_ACCCES = 4,
                JOB_HOLDER_INFO = 5,
                STATUS_INFORMATION = 6,
            }
            /// <summary>FolderCategory values as the callers name them; spellings of one name are aliases.</summary>
            public enum FolderCategory
            {
                StaticFolder = 1,
            }
            /// <summary>FolderObjectSubType values as the callers name them; spellings of one name are aliases.</summary>
            public enum FolderObjectSubType
            {
                Notification = 1,
            }
            /// <summary>FolderOwnerType values as the callers name them; spellings of one name are aliases.</summary>
            public enum FolderOwnerType
            {
                Company_Department = 1,
                Department = 2,
                Project = 3,
                Public = 4,
                System = 5,
                Team = 6,
                User_Group = 7,
            }
            /// <summary>FolderSubCategory values as the callers name them; spellings of one name are aliases.</summary>
            public enum FolderSubCategory
            {
                Company = 1,
                Department = 2,
                Private = 3,
                Project = 4,
                Public = 5,
                System = 6,
                Team = 7,
                User_Group = 8,
            }
            /// <summary>GridType values as the callers name them (read as numbers with AsInteger()).</summary>
            public enum GridType
            {
                LINK_IN = 1,
                LINK_OUT = 2,
                LINK_STATUS_INFORMATION = 3,
            }
            /// <summary>GroupOptions values as the callers name them; spellings of one name are aliases.</summary>
            public enum GroupOptions
            {
                Department = 1,
                System = 2,
                Team = 3,
                User_Group = 4,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                NextFolderId = 1,
                NextOperationLogId = 2,
                NextPFCriteriaId = 3,
                PERSONAL_FOLDER_OPERATION_LOG = NextOperationLogId,
                PF_CRITERIA_ID = NextPFCriteriaId,
            }
            /// <summary>LiveCriteria values as the callers name them; spellings of one name are aliases.</summary>
            public enum LiveCriteria
            {
                Alert = 1,
                CURRENT_DATE = 2,
                CurrentDate = 16,
                CurrentUser = 3,
                LAST_SYNCH = 4,
                LIVE_BY_DAY = 5,
                LIVE_BY_WEEK = 6,
                LOGIN_NAME = 7,
                MyDay = 8,
                OWNER_FLD = 9,
                SEC_QRY_ITEM_DELETED_BY = 10,
                SEC_QRY_ITEM_READ_WRITE = 11,
                START_1200 = 12,
                START_700 = 13,
                WBS = 14,
                Workspace = 15,
            }
            /// <summary>MailPersonalFolderSubType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailPersonalFolderSubType
            {
                DocumentSendMail = 1,
                None = 0,
                TransmittalReleaseMail = 2,
                WorkflowSendMail = 3,
            }
            /// <summary>MessageCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageCodes
            {
                EXCEPTION = 1,
                NO_PERSONAL_FOLDER_ID = 2,
                PERSONAL_FOLDER_DELETE_NO_RECORD = 3,
                REMOVE_PERSONAL_FOLDER_RULES = 4,
                SIGNIFICANT_PARAMETERS_MISSING = 5,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                NotfFound = 1,
                UnpublishException = 2,
                UnpublishNonOwner = 3,
                UnpublishOrderNotFound = 4,
                UnpublishOrderSubType = 5,
                UnpublishOriginNotFound = 6,
                UnpublishSecurityBounce = 7,
                UnpublishTypeInvalid = 8,
                UnpublishUserGroupNotFound = 9,
                UnpublishUserNotFound = 10,
            }
            /// <summary>MsgErrors values as the callers name them; spellings of one name are aliases.</summary>
            public enum MsgErrors
            {
                IsError = 1,
                NullOrEmptyParameter = 2,
            }
            /// <summary>ObjectSubType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectSubType
            {
                DeletedItems = 1,
            }
            /// <summary>ObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectType
            {
                CalendarNode = 1,
                EmailNode = 2,
            }
            /// <summary>
            /// Operations on personal folders: the OPERATION_ID of ManagePersonalFolder's items (a publish is 6, as
            /// PersonalFolderCreate sets it) and the kind of an operation-log row. A caller logs under one name what
            /// ManageLog reads under another (Update/Modify, Published/Publish, HIDE_FOLDER/Hide, ...): those are aliases.
            /// </summary>
            public enum Operations
            {
                Create = 1,
                CREATE = Create,
                Update = 2,
                Modify = Update,
                Remove = 3,
                ObjectLink = 4,
                Link_Object = ObjectLink,
                AddFromRequest = ObjectLink,
                ObjectDeLink = 5,
                Unlink_Object = ObjectDeLink,
                RemoveObjectLink = ObjectDeLink,
                Publish = 6,
                Published = Publish,
                Copy = 7,
                UnPublish = 8,
                Unpublish = UnPublish,
                Hide = 9,
                HIDE_FOLDER = Hide,
                Unhide = 10,
                UNHIDE_FOLDER = Unhide,
                Add_Custom_Attribute = 11,
                LINK_PERSONAL_FOLDER_CUSTOM_CHARACTERISTIC = Add_Custom_Attribute,
                Remove_Custom_Attribute = 12,
                DELINK_PERSONAL_FOLDER_CUSTOM_CHARACTERISTIC = Remove_Custom_Attribute,
            }
            /// <summary>Operator values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operator
            {
                eContains = 1,
                eDoesNotContain = 2,
                eEndsWith = 3,
                eIn = 4,
                eIsEqualTo = 5,
                eIsGreaterThan = 6,
                eIsGreaterThanOrEqualTo = 7,
                eIsLessThan = 8,
                eIsLessThanOrEqualTo = 9,
                eIsNotEqualTo = 10,
                eIsNotNull = 11,
                eIsNull = 12,
                eNotIn = 13,
                Equal = 14,
                eStartsWith = 15,
                GreaterOrEqual = 16,
                GreaterThan = 17,
                IN = 18,
                INorNULL = 19,
                IsNull = 20,
                LessOrEqual = 21,
                LessThan = 22,
                Like = 23,
                NotEqual = 24,
                NotIN = 25,
                NotINorNULL = 26,
                NotLike = 27,
                NULL = 28,
            }
            /// <summary>PersonalFolderMessages values as the callers name them; spellings of one name are aliases.</summary>
            public enum PersonalFolderMessages
            {
                NoValidObject = 1,
                DB_SEL_FLDR_DET = 20218,
                DOC_ALL_RECS_ERROR = 20219,
                DOC_SET_CONFIG_INVALID = 20220,
                FILTER_OR_SORT_INVALID = 20221,
                FOLDER_QUERY_FAILED = 20222,
                GRID_NO_RECS = 20223,
                INVALID_FOLDER_ID = 20224,
                SQL_VALIDATION = 20225,
                USER_NO_RECS = 20226,
                COUNT_NOT_SUPPORTED = 20513,
                CUST_CRITERIA_ID_DOES_NOT_EXIST = 20514,
                FOLDERNAME_EMPTY = 20515,
                FOLDERNAME_TOO_LONG = 20516,
                INVALID_QUERY = 20517,
                NULL_UPDATE_PERSONAL_FOLDER = 20518,
                PF_ALREADY_EXISTS = 20519,
                SYS_CRITERIA_ID_DOES_NOT_EXIST = 20520,
                UPDATE_FAILED_FOLDER_ID_NOT_EXIST = 20521,
                UPDATE_FAILED_RULES_NOT_CHANGED = 20522,
                UPDATE_FAILED_SPI_CANNOT_USE_SPI = 20523,
                UPDATE_FAILED_VIEW_MODE_IN_INVALID = 20524,
                USER_DEFINED_EXCEPTION = 20525,
                EXCEPTION = 20526,
                NULL_ATTRIBUTE_ALREADY_LINKED_74 = 20527,
                NULL_INVALID_CUSTOMCHAR_KEY_17 = 20528,
                NULL_INVALID_FOLDER_KEY_585048 = 20529,
                NULL_NULL_REFERRANCE_US_11 = 20530,
                NULL_PERSNAL_FOLDER_ALREADY_HIDDEN_25 = 20531,
            }
            /// <summary>
            /// Kinds of entity a folder is published to (OBJECT_TYPE of personalFolderPublish). A user is object type 20,
            /// as the publish validation (Objects.USER_MSTR), the unpublish and PublishChild read it; PublishChild, handed
            /// the same publication, reads a group as 52 and a project as 5.
            /// </summary>
            public enum PersonalFolderNodeType
            {
                Groups = 52,
                ProjectPublishingPlans = 5,
                Users = 20,
            }
            /// <summary>PropertyType values as the callers name them; spellings of one name are aliases.</summary>
            public enum PropertyType
            {
                Custom = 2,
                CustomProperty = 2,
                DATETIME = 3,
                DOUBLE = 4,
                INTEGER = 5,
                Standard = 1,
                StandardProperty = 7,
                StartsFrom = 8,
                STRING = 9,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                GetDeletedEntriesForObject = 1,
                GetFileFolders = 2,
                GetFolderFolders = 3,
                GetPersonalFolderHeader = 4,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                ADD_PERSONAL_FOLDER = 1,
                CanCopyPersonalFolder = 2,
                GroupFolderDelete = 3,
                NONE = 0,
                PersonalFolderUpdate = 4,
                /// <summary>The rights on personal folder objects as they are granted (add, edit, delete).</summary>
                Create = ADD_PERSONAL_FOLDER,
                Edit = PersonalFolderUpdate,
                Delete = GroupFolderDelete,
                /// <summary>The right to copy a personal folder (CanCopyPersonalFolder): the Copy right of personal folder objects.</summary>
                Copy = CanCopyPersonalFolder,
            }
            /// <summary>SqlId values as the callers name them; spellings of one name are aliases.</summary>
            public enum SqlId
            {
                DELETE_PF_CRITERIA = 1,
                GET_ALL_CUSTOM_CRTIERIA_CONDITIONAL_VALUES = 2,
                GET_CC_SEQUENCE_FOR_ACTION_FIELD = 3,
                GET_CUSTOM_CRITERIA_FOR_THEN_VALUE_EXPRESSION_AND_REFERENCE_ID = 4,
                GET_CUSTOM_CRITERIA_FOR_WHEN_VALUE_EXPRESSION_AND_REFERENCE_ID = 5,
                GET_CUSTOM_CRITERIA_THEN_VALUES = 6,
                GET_CUSTOM_CRITERIA_WHEN_VALUES = 7,
                GET_CUSTOM_EXPRESSION_FROM_PROPERTY_ID_ = 8,
                GET_LAST_SERIAL_NUMBER_PF_CRITERIA = 9,
                GET_MY_CUSTOM_CRITERIA_CONDITIONAL_VALUES = 10,
                GET_MY_CUSTOM_EXPRESSION_FROM_PROPERTY_ID_ = 11,
                GET_PORTAL_CUSTOM_CRTIERIA_CONDITIONAL_VALUES = 12,
                GET_PORTAL_CUSTOM_EXPRESSION_FROM_PROPERTY_ID_ = 13,
                GET_SEQUENCE_FOR_AP_PROPERTY_FOR_ACTION_FIELD = 14,
                GET_SEQUENCE_OF_A_PROPERTY_FOR_CUSTOM_FIELD = 15,
                GET_SEQUENCE_OF_A_PROPERTY_FOR_STANDARD_FIELD = 16,
                GET_SUPPORT_FUNCTION_PARAMETER_FOR_PF_CRITERIA = 17,
                UPDATE_PF_CRITERIA = 18,
                UPDATE_PF_INTERNAL = 19,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                GET_PERSONAL_FOLDER = 30201,
                GetPersonalFolderForUser = 2,
                IS_DEFAULT_FOLDER = 3,
                REMOVE_PERSONAL_FOLDER = 4,
                REMOVE_PERSONAL_FOLDER_CACHE_COUNT = 5,
                REMOVE_PERSONAL_FOLDER_CACHE_PF_MA_ASSOCIATE = 6,
                REMOVE_PERSONAL_FOLDER_CACHE_PF_RULE_ASSOCIATE = 7,
                REMOVE_PERSONAL_FOLDER_COUNT = 8,
                REMOVE_PERSONAL_FOLDER_MAIL_ITEM_CACHE = 9,
                REMOVE_PERSONAL_FOLDER_MAIL_ITEM_COUNT = 10,
                REMOVE_PERSONAL_FOLDER_PF_MA_ASSOCIATE = 11,
                REMOVE_PERSONAL_FOLDER_RULE_ASSOCIATE = 12,
                REMOVE_PERSONAL_FOLDER_STRUCTURE_CACHE = 13,
                RETRIEVE_PERSONAL_FOLDER_ACCOUNT_ASSOCIATION = 14,
                RETRIEVE_PERSONAL_FOLDER_COUNT = 15,
                UPDATE_CACHE_STRUCTURE_HEADER = 16,
                UPDATE_PERSONAL_FOLDER_HEADER = 17,
            }
            /// <summary>SqlStatement values as the callers name them; spellings of one name are aliases.</summary>
            public enum SqlStatement
            {
                ILG_GET_PERSONAL_FOLDERS_UNDER_IMPACT = 1,
                ILG_GET_RULE_DETAILS = 2,
                V2P_GET_OBJECT_PROPERTIES = 3,
                V2P_VALIDATE_ADDED_PROPERTY_HASVALID_DETAILS = 4,
                V3P_VALIDATE_ADDED_PROPERTY_HASVALID_DETAILS = 5,
            }
            /// <summary>SQLStatements values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLStatements
            {
                PERSONAL_FOLDER_OPERATION_LOG = 1,
            }
            /// <summary>SubType values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubType
            {
                Task = 1,
            }
            /// <summary>TaskPersonalFolderSubType values as the callers name them; spellings of one name are aliases.</summary>
            public enum TaskPersonalFolderSubType
            {
                None = 0,
                TaskResources = 1,
            }
            /// <summary>TransactionPersonalFolder values as the callers name them (read as numbers with AsInteger()).</summary>
            public enum TransactionPersonalFolder
            {
                Incoming = 1,
                Outgoing = 2,
            }
            /// <summary>ViewMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum ViewMode
            {
                Common_Separated = 1,
                Common_Simple = 2,
                Details = 3,
                List = 4,
                Preview = 5,
                Separated = 6,
                Simple = 7,
                Thumbnail = 8,
            }
            /// <summary>SQL numbers of the personal folder search (banks keyed by the module the caller names).</summary>
            public enum SQL
            {
                CUSTOM_CRITERIA_GET = 20132,
                TRANSMITTAL_WBS_WHERE_RFDNAME = 20133,
                TRANSMITTAL_WBS_WHERE_RFDNAME1 = 20134,
            }
        }
    }
}
