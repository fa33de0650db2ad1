using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Native groups the enums below.</summary>
        public static class Native
        {
            /// <summary>ContractFields values as the callers name them; spellings of one name are aliases.</summary>
            public enum ContractFields
            {
                FILE_ID = 1,
                FILE_NAME = 2,
                ORDER_ID = 3,
                PARENT_FILE_ID = 4,
                PARENT_FILE_NAME = 5,
            }
            /// <summary>SqlQueries values as the callers name them; spellings of one name are aliases.</summary>
            public enum SqlQueries
            {
                GetAndUpdateNextId = 1,
            }
        }

        /// <summary>NCR groups the enums below.</summary>
        public static class NCR
        {
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                INVALID_REQUEST = 1,
                NCR_NOT_FOUND = 2,
                UNKNOWN_EXCEPTION = 3,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                GET_UNDER_OBSERVATION_OBSERVATION_COUNT = 1,
                LM_NCR_APPROVER = 2,
                LM_NCR_QUALITY_PERSON = 3,
                LM_NCR_USERS = 4,
                NCR_STATUS_QUERY = 5,
                UPDATE_NCR = 6,
                UPDATE_NCR_IMAGES_PROCESS_ID = 7,
                UPDATE_NCR_PROCESS = 8,
                UPDATE_NCR_REMINDER = 9,
                UPDATE_UNDER_OBSERVATION_OBSERVATION_COUNT = 10,
                UPDATE_UNDER_OBSERVATION_OBSERVATION_COUNT_WITHOUT_USERID = 11,
            }
        }

        /// <summary>The parts of an NCR GetNCRDetails reads (NCR_PROPERTIES), numbered as GetSnagDetails numbers a snag's parts.</summary>
        public enum NCRHMTables
        {
            HEADER = 0,
            RESOLVE_USERS = 1,
            NOTIFICATION_USERS = 2,
            CLOSURE_USERS = 3,
            IMAGES = 4,
            DOCUMENTS = 5,
            FILES = 6,
            TASKS = 7,
            CUSTOM_PROPERTY = 8,
            HISTORY = 9,
        }

        /// <summary>NCRManagementFunctions values as the callers name them; spellings of one name are aliases.</summary>
        public enum NCRManagementFunctions
        {
            QUERY_CONFIRM_NCR_LIST_STATUS_COUNT = 1,
            QUERY_CONFIRM_NCR_LIST_STATUS_COUNT_ALL_ADMIN = 2,
            QUERY_CONFIRM_NCR_LIST_STATUS_COUNT_MY_NCR = 3,
        }

        /// <summary>NCRModuleSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum NCRModuleSQLs
        {
            GET_NCRCLOSEUSER = 1,
            GET_NCRDOCUMENTS = 2,
            GET_NCRFILES = 3,
            GET_NCRHEADERNEW = 4,
            GET_NCR_HISTORY = 5,
            GET_NCRIMAGESNEW = 6,
            GET_NCRNOTIIFYUSER = 7,
            GET_NCRRESOLVEUSER = 8,
            GET_NCR_TASK_INFO = 9,
        }

        /// <summary>NCRQuality groups the enums below.</summary>
        public static class NCRQuality
        {
            /// <summary>NotificationActionee values as the callers name them; spellings of one name are aliases.</summary>
            public enum NotificationActionee
            {
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                AddEdit = 1,
                ADD_EDIT_CAN_CLOSE = 2,
                CREATE = 3,
                Delete = 4,
                NCRQualityView = 5,
                /// <summary>The right to create an NCR group: the Create right.</summary>
                NEW = CREATE,
                NONE = 0,
                OBJECT_SECURITY = 7,
                PROJECT_SECURITY = 8,
                R = 9,
                /// <summary>The right to update an NCR group: the Edit right.</summary>
                Edit = 10,
                UPDATE_FULL = Edit,
            }
        }

        /// <summary>NCRSafety groups the enums below.</summary>
        public static class NCRSafety
        {
            /// <summary>NotificationActionee values as the callers name them; spellings of one name are aliases.</summary>
            public enum NotificationActionee
            {
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                AddEdit = 1,
                ADD_EDIT_CAN_CLOSE = 2,
                CREATE = 3,
                Delete = 4,
                NCRSafetyView = 5,
                /// <summary>The right to create an NCR group: the Create right.</summary>
                NEW = CREATE,
                NONE = 0,
                OBJECT_SECURITY = 7,
                PROJECT_SECURITY = 8,
                R = 9,
                UPDATE_FULL = 10,
            }
        }

        /// <summary>NCRStatus values as the callers name them; spellings of one name are aliases.</summary>
        /// <remarks>Numbered as ProcessNCR's steps stand to the first commit's literals of ValidateProcessNCR and ProcessSnag
        /// (1 created, 2 open, 4 resolved, 5 closed, 6 cancelled; a 2 to 1 step is read from 1, as ProcessSnag does).</remarks>
        public enum NCRStatus
        {
            APPROVED_QC_VERIFY = 6,
            CLOSED = 5,
            COMPLIANCE_PENDING = 4,
            OPEN = 1,
            PENDING = 2,
            REJECT_QC_VERIFY = 1,
        }

        /// <summary>NCRType values as the callers name them; spellings of one name are aliases.</summary>
        public enum NCRType
        {
            Quality = 2,
            Safety = 1,
        }

        /// <summary>NCRTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum NCRTypes
        {
            COMMON = 1,
            DEVIATION = 2,
        }

        /// <summary>NCRTypOthers values as the callers name them; spellings of one name are aliases.</summary>
        public enum NCRTypOthers
        {
            QUALITY = 2,
            SAFETY = 1,
        }

        /// <summary>NO_GROUP values as the callers name them; spellings of one name are aliases.</summary>
        public enum NO_GROUP
        {
            GROUP_NOT_AVAILABLE = 1,
        }

        /// <summary>NodeIsVaultInDiffDomains values as the callers name them; spellings of one name are aliases.</summary>
        public enum NodeIsVaultInDiffDomains
        {
            YES = 1,
        }

        /// <summary>NodeType values as the callers name them; spellings of one name are aliases.</summary>
        public enum NodeType
        {
            Custom = 1,
            Dynamic = 2,
        }

        /// <summary>NonConformance groups the enums below.</summary>
        public static class NonConformance
        {
            /// <summary>NCRImageCategory values as the callers name them; spellings of one name are aliases.</summary>
            public enum NCRImageCategory
            {
                Defect = 1,
            }
            /// <summary>NCRStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum NCRStatus
            {
                Initial = 1,
                PendingClosure = 2,
                Resolve = 3,
            }
            /// <summary>NCRType values as the callers name them; spellings of one name are aliases.</summary>
            public enum NCRType
            {
                NonConformanceQuality = 2,
                NonConformanceSafety = 1,
            }
        }

        /// <summary>NonConformanceList groups the enums below.</summary>
        public static class NonConformanceList
        {
            /// <summary>DataFields values as the callers name them; spellings of one name are aliases.</summary>
            public static class DataFields
            {
                public const string DEFECT_CATEGORY_ID = "DEFECT_CATEGORY_ID";
                public const string DEFECT_TYPE = "DEFECT_TYPE";
                public const string IDOC_ID = "IDOC_ID";
                public const string IS_SUMMARY = "IS_SUMMARY";
                public const string NCR_ID = "NCR_ID";
                public const string NCR_REF_NO = "NCR_REF_NO";
                public const string NCR_TYPE_ID = "NCR_TYPE_ID";
                public const string ORDER_ID = "ORDER_ID";
                public const string ORIGIN_ID = "ORIGIN_ID";
                public const string SPECIALISATION_ID = "SPECIALISATION_ID";
            }
            /// <summary>DefectTypeForNCRType values as the callers name them; spellings of one name are aliases.</summary>
            public enum DefectTypeForNCRType
            {
                /// <summary>A quality NCR's category type, as ValidateUpdateNCR reads it (DefectType.QUALITY_DEFECT; 1 is a snag's category).</summary>
                QUALITY = DefectManagement.DefectType.QUALITY_DEFECT,
                SAFETY = DefectManagement.DefectType.SAFETY_DEFECT,
            }
            /// <summary>NCRType values as the callers name them; spellings of one name are aliases.</summary>
            public enum NCRType
            {
                QUALITY_CONCERN = 2,
                SAFETY_CONCERN = 1,
            }
            /// <summary>TableNames values as the callers name them; spellings of one name are aliases.</summary>
            public static class TableNames
            {
                public const string NCR_HDR = "NCR_HDR";
                public const string ORDER_AREA = "ORDER_AREA";
                public const string ORIGIN = "ORIGIN";
                public const string SPECIALISATION_MASTER = "SPECIALISATION_MASTER";
            }
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                MovetoRouteMap = 1,
                Submit = 2,
                Accept = 3,
                Approve = 4,
                Finalise = 5,
                ReRouteSnag = 6,
                MarkasLinked = 7,
                CustomerReject = 8,
                Create = 9,
                Review = 10,
                Reject = 11,
                Reopen = 12,
                Reminder = 13,
                ReNotify = 14,
                Close = 15,
                Cancel = 16,
            }
        }

        /// <summary>Notification groups the enums below.</summary>
        public static class Notification
        {
            /// <summary>ActineeType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ActineeType
            {
                Bidder = (int)CEnumerator.NotificationActionee.Bidder,
                Requester = (int)CEnumerator.NotificationActionee.Requester,
            }
            /// <summary>EventType values as the callers name them; spellings of one name are aliases.</summary>
            public enum EventType
            {
                BID_OPENING = (int)CEnumerator.BusinessRule.NotificationEventType.BID_OPENING,
                MAIL = (int)CEnumerator.BusinessRule.NotificationEventType.MAIL,
                // The tender submission reminder that DraftTender and UpdateTenderSettings configure.
                TenderReminderMail = (int)CEnumerator.NotificationEventType.TenderReminderMail,
            }
            /// <summary>MoreInfoType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MoreInfoType
            {
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                Create = 1,
                Delete = 2,
                Edit = 3,
            }
            /// <summary>OperationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum OperationType
            {
                Create = 1,
            }
            /// <summary>QueryType values as the callers name them; spellings of one name are aliases.</summary>
            public enum QueryType
            {
                GetActioneeDetails = 1,
                GetConfigDetails = 2,
                GetMoreInfoDetails = 3,
                GetResourceDetails = 4,
            }
            /// <summary>ResourceType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResourceType
            {
                EMAIL_ADDRESS = 1,
                ExternalId = EMAIL_ADDRESS,
                GROUP = 3,
                USER = 4,
                User = USER,
                UserGroup = GROUP,
            }
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                Active = 1,
            }
            /// <summary>TileList values as the callers name them; spellings of one name are aliases.</summary>
            public enum TileList
            {
                NCR = 1,
            }
            /// <summary>TriggeringType values as the callers name them; spellings of one name are aliases.</summary>
            public enum TriggeringType
            {
                Event = (int)CBizLogicEnumerator.NotificationTiggeringType.Event,
                EventGrouped = (int)CBizLogicEnumerator.NotificationTiggeringType.EventGrouped,
            }
        }

        /// <summary>NotificationActionee values as the callers name them; spellings of one name are aliases.</summary>
        public enum NotificationActionee
        {
            Bidder = 1,
            Requester = 2,
        }

        /// <summary>NotificationClassification values as the callers name them; spellings of one name are aliases.</summary>
        public enum NotificationClassification
        {
        }

        /// <summary>NotificationEvent values as the callers name them; spellings of one name are aliases.</summary>
        public enum NotificationEvent
        {
            Bid_opening = 1,
            Tender_Closure_Time = 2,
        }

        /// <summary>NotificationEventType values as the callers name them; spellings of one name are aliases.</summary>
        public enum NotificationEventType
        {
            ReverseBidStarted = 1,
            // UpdateTenderSettings configures the same reminder with the literal event type 4.
            TenderReminderMail = 4,
        }

        /// <summary>NotificationHandlingMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum NotificationHandlingMessages
        {
            NOTIFICATION_GENERIC_ERROR = 1,
            Null_Reference = 2,
            Unable_Send_SMS_Wrong_mobile_number = 3,
            Unable_Send_SMS_Wrong_Operation_id = 4,
        }

        /// <summary>NotificationMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum NotificationMessage
        {
            GET_ALL_NOTIFICATION_ERROR = 1,
            GET_TRANSMITTAL_DOCUMENT_LIST_RELATED_ERROR = 2,
            INVALID_OBJECT_PARAMETERS = 3,
            NO_DATA_FOR_GIVEN_PARAMS = 4,
            Sms_content_not_available_approve = 5,
            Sms_content_not_available_initiate = 6,
            Unable_Send_SMS_Approvel = 7,
            Unable_Send_Sms_Approve_Sms_Disabled = 8,
            Unable_Send_Sms_Initiate_Sms_Disabled = 9,
            Unable_Send_SMS_Initiation = 10,
        }

        /// <summary>NotificationObjectSubType values as the callers name them; spellings of one name are aliases.</summary>
        public enum NotificationObjectSubType
        {
            NewTender = 1,
            Tender = 2,
        }

        /// <summary>NotificationTriggeringType values as the callers name them; spellings of one name are aliases.</summary>
        public enum NotificationTriggeringType
        {
            Time_Based = 1,
        }

        /// <summary>NotificationTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum NotificationTypes
        {
            InternalQualityNCR = 1,
            SafetyNCR = 2,
        }

        /// <summary>NoYesEnum values as the callers name them; spellings of one name are aliases.</summary>
        public enum NoYesEnum
        {
            // CMaster.ValidateUpdateUser reads CAN_OVERRIDE_MULTI_FACTOR_AUTH_OTP_SOURCE = 0 as "may not override".
            NO = 0,
        }

        /// <summary>NucleusMessageBank values as the callers name them; spellings of one name are aliases.</summary>
        public enum NucleusMessageBank
        {
            EDIT_ERROR = 1,
            MISSING_PARAMETERS = 2,
            TASK_EDIT_FQACC_PROPAGTION_CALC_ERROR = 3,
            TASK_EDIT_STATUS_PREDECESSOR = 4,
        }

        /// <summary>NucleusProcess values as the callers name them; spellings of one name are aliases.</summary>
        public enum NucleusProcess
        {
            FAILED_EXECUTION = 1,
        }

        /// <summary>NullValues values as the callers name them; spellings of one name are aliases.</summary>
        public enum NullValues
        {
            Integer = (int)ReturnCode.Failure,
        }

        /// <summary>NumberGenerator groups the enums below.</summary>
        public static class NumberGenerator
        {
            /// <summary>BlockSeparator values as the callers name them; spellings of one name are aliases.</summary>
            public enum BlockSeparator
            {
                BWDSLASH = 1,
                DOT = 2,
                FWDSLASH = 3,
                HYPHEN = 4,
                NONE = 0,
                None = NONE,
                SPACE = 5,
            }
            /// <summary>BlockType values as the callers name them; spellings of one name are aliases.</summary>
            public enum BlockType
            {
                // The create checks an automatic block as Autogenerate, the update as Auto (1, its literal for a block without default): one type.
                Auto = 1,
                Autogenerate = Auto,
                Date = 3,
                DATE_BLOCK = 4,
                LOV = 5,
                Manual = 6,
                VALUE_BLOCK = 7,
            }
            /// <summary>DataType values as the callers name them; spellings of one name are aliases.</summary>
            public enum DataType
            {
                AlphaNumeric = 1,
                Alphanumeric = AlphaNumeric,
                // The create checks a numeric block as Numeric, the update as Number and as 0 (its numeric default check, CMaster.ValidateUpdateBlockMaster): one type.
                NUMBER = 0,
                Number = NUMBER,
                Numeric = NUMBER,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                AutomaticNumber = 1,
                INDEX_LOV = ListIds,
                ListIds = 3,
                NGEN_AUTO_ID = AutomaticNumber,
                Template = 5,
                TRANSMITTAL = 6,
            }
            /// <summary>MessageIndices values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageIndices
            {
                MSGIDX_ERR_BLK_NOT_EXISTS = 1,
                MSGIDX_ERR_DUPLICATE_LOV = 2,
                MSGIDX_ERR_INVALID_DATATYPE_FOR_BLK = 3,
                MSGIDX_ERR_INVALID_DEPENDENCIES = 4,
                MSGIDX_ERR_INVALID_IN_DATA = 5,
                MSGIDX_ERR_INV_BLK_TYPE_FOR_LOV = 6,
                MSGIDX_ERR_INV_BLK_VAL_FOR_NT = 7,
                MSGIDX_ERR_INV_DEP_BLK_DETAILS = 8,
                MSGIDX_ERR_LEN_DEP_BLK_EXCEEDED = 9,
                MSGIDX_ERR_LEN_VAL_EXCEEDED = 10,
                MSGIDX_INCOMPLETE = 11,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                // ValidateDataWrenchValues' refusal of an input without exactly its two tables (NUMBERGENERATOR 3).
                InvalidColumnCount = 3,
                // The catch blocks' message, with the exception text: NUMBERGENERATOR 1, as the module's other callers read it (2 is their missing input).
                UnHandledError = 1,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                Create = 1,
                Delete = 2,
                Remove = 3,
                Update = 4,
            }
            /// <summary>Process values as the callers name them; spellings of one name are aliases.</summary>
            public enum Process
            {
                PROCESS_CREATE_LOV = 1,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                DeleteBlockLink = 1,
                DeleteTemplateDetail = 2,
                GetBlockDependencies = 3,
                GetBlockDetails = 4,
                GetBlockLovData = 5,
                MarkNumbersAsDeleted = 6,
                UpdateTemplateDetails = 7,
            }
        }

        /// <summary>NumberGeneratorReference values as the callers name them; spellings of one name are aliases.</summary>
        public enum NumberGeneratorReference
        {
            Meeting = 1,
        }

        /// <summary>Numbering groups the enums below.</summary>
        public static class Numbering
        {
            /// <summary>Data values as the callers name them; spellings of one name are aliases.</summary>
            public enum Data
            {
                // RemoveIssue marks the issue's number deleted under it, which IsNumberAlreadyUsed reads as the issue (70).
                ISSUE = (int)CDBEnumManager.EnumObjectType.Issue,
            }
            /// <summary>GroupId values as the callers name them; spellings of one name are aliases.</summary>
            public enum GroupId
            {
                DefaultModule = 1,
            }
        }

        /// <summary>NumberingFormat values as the callers name them; spellings of one name are aliases.</summary>
        public enum NumberingFormat
        {
            Transmittal = 1,
        }

        /// <summary>NumberingGenerationModules values as the callers name them; spellings of one name are aliases.</summary>
        public enum NumberingGenerationModules
        {
            m_Project = 1,
        }

        /// <summary>NumberManagement groups the enums below.</summary>
        public static class NumberManagement
        {
            /// <summary>Object values as the callers name them; spellings of one name are aliases.</summary>
            public enum Object
            {
                BILL_OF_QUANTITIES = 1,
            }
        }

        /// <summary>Numbers values as the callers name them; spellings of one name are aliases.</summary>
        public enum Numbers
        {
            One = 1,
        }

        /// <summary>NumberType values as the callers name them; spellings of one name are aliases.</summary>
        public enum NumberType
        {
            Project = 1,
        }
    }
}
