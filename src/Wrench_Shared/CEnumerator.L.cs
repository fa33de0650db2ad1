using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Language values as the callers name them; spellings of one name are aliases.</summary>
        public enum Language
        {
            ENG = 1,
            ENGLISH = 2,
        }

        /// <summary>LanguageCode values as the callers name them; spellings of one name are aliases.</summary>
        public enum LanguageCode
        {
            ENG = 1,
        }

        /// <summary>Languages values as the callers name them; spellings of one name are aliases.</summary>
        public enum Languages
        {
            Default = 1,
            ENGLISH = 2,
            English = ENGLISH,
            ENGLISH_INDIA = 3,
        }

        /// <summary>LanguageTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum LanguageTypes
        {
            English = 1,
        }

        /// <summary>LCSStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum LCSStatus
        {
            Issued = 1,
        }

        /// <summary>LCStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum LCStatus
        {
            ATTRIBUTE_FOR_TEAM = 1,
        }

        /// <summary>LDAP values as the callers name them; spellings of one name are aliases.</summary>
        public enum LDAP
        {
        }

        /// <summary>Letter groups the enums below.</summary>
        public static class Letter
        {
            /// <summary>Design values as the callers name them; spellings of one name are aliases.</summary>
            public enum Design
            {
            }
            /// <summary>LETTER_STATUS values as the callers name them; spellings of one name are aliases.</summary>
            public enum LETTER_STATUS
            {
                TX_OPEN = 1,
            }
        }

        /// <summary>Library values as the callers name them; spellings of one name are aliases.</summary>
        public enum Library
        {
            INPUT_MAIN = 1,
        }

        /// <summary>LifeCycleStatusType values as the callers name them; spellings of one name are aliases.</summary>
        public enum LifeCycleStatusType
        {
            CCN = 1,
            CIR = 2,
            NONE = 0,
        }

        /// <summary>Link groups the enums below.</summary>
        public static class Link
        {
            /// <summary>CopyDocumentExternalAccess values as the callers name them; spellings of one name are aliases.</summary>
            public enum CopyDocumentExternalAccess
            {
                FILE_ID = 1,
                LOGIN_NAME = 2,
                PROCESS_ID = 3,
            }
            /// <summary>Link_AccessFields values as the callers name them; spellings of one name are aliases.</summary>
            public enum Link_AccessFields
            {
                LINK_ID = 1,
                OTP = 2,
                PROCESS_ID = 3,
                RECIPIENT = 4,
                LINK_ACCESS_ID = 5,
                LOGIN_NAME = 6,
                OTP_ID = 7,
                ACCESSED_ON = 8,
            }
            /// <summary>Link_DataAccess values as the callers name them; spellings of one name are aliases.</summary>
            public enum Link_DataAccess
            {
                GET_LINK_ATTACHMENT_DETAILS_FOR_DATAFEEDS = 1,
                GET_LINK_ATTACHMENT_DETAILS_FOR_DOCS_VERSION_SPECIFIC = 2,
                GET_LINK_ATTACHMENT_DETAILS_FOR_DOCS_VERSION_SPECIFIC_LATEST_VERSION = 3,
                GET_LINK_ATTACHMENT_DETAILS_FOR_JOBSHEETS = 4,
                GET_LINK_OTP_DETAILS = 5,
                GET_LINK_TO_ACCESS_DETAILS = 6,
                LINK_ATTACHMENT_NOT_FOUND = 7,
                UPDATE_LINK_OTP = 8,
            }
            /// <summary>LinkInput values as the callers name them; spellings of one name are aliases.</summary>
            public static class LinkInput
            {
                public const string EXPIRY_DATE = "EXPIRY_DATE";
                public const string LINK_ID = "LINK_ID";
                public const string OBJECT_ID = "OBJECT_ID";
                public const string OBJECT_TYPE = "OBJECT_TYPE";
            }
            /// <summary>LinkOTP_Fields values as the callers name them; spellings of one name are aliases.</summary>
            public enum LinkOTP_Fields
            {
                OTP_ID = 1,
                STATUS = 2,
            }
            /// <summary>LinkOTPStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum LinkOTPStatus
            {
                VERIFIED = 1,
            }
            /// <summary>LinkOutput values as the callers name them; spellings of one name are aliases.</summary>
            public static class LinkOutput
            {
                public const string ALLOW_EXT_ACCESS = "ALLOW_EXT_ACCESS";
                public const string ALLOW_EXTERNAL_ACCESS = "ALLOW_EXTERNAL_ACCESS";
                public const string CREATED_ON = "CREATED_ON";
                public const string ENABLE_OTP = "ENABLE_OTP";
                public const string OBJECT_ID = "OBJECT_ID";
                public const string OBJECT_INT_REV_NO = "OBJECT_INT_REV_NO";
                public const string OBJECT_VER_NO = "OBJECT_VER_NO";
            }
            /// <summary>LinkProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum LinkProperties
            {
                ACCESS_DETAILS = 1,
                BasicDetails = LINK_DETAILS,
                DIST_OPTIONS = 3,
                LINK_DETAILS = 4,
                LINK_OBJECTS = 5,
            }
            /// <summary>Links values as the callers name them; spellings of one name are aliases.</summary>
            public enum Links
            {
                ALLOW_EXT_ACCESS = 1,
                CAN_COPY = 2,
                CAN_DOWNLOAD = 3,
                CREATED_BY = 4,
                OBJECT_TYPE = 5,
                VERSION_SPECIFIC = 6,
            }
            /// <summary>Links_Error_Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Links_Error_Messages
            {
                ERROR_WHILE_LOGGING_AUDIT = 3,
                PARAMETERS_PASSED_ARE_INVALID = 2,
            }
            /// <summary>LinkTables values as the callers name them; spellings of one name are aliases.</summary>
            public static class LinkTables
            {
                public const string INPUT_LINK_DISTRIBUTION_OPTION_ADD = "INPUT_LINK_DISTRIBUTION_OPTION_ADD";
                public const string INPUT_LINK_DISTRIBUTION_OPTION_REMOVE = "INPUT_LINK_DISTRIBUTION_OPTION_REMOVE";
                public const string INPUT_LINK_OBJECT_ADD = "INPUT_LINK_OBJECT_ADD";
                public const string INPUT_LINK_OBJECT_REMOVE = "INPUT_LINK_OBJECT_REMOVE";
                public const string INPUT_MAIN = "INPUT_MAIN";
                public const string LINK_DETAILS = "LINK_DETAILS";
                public const string LINK_DIST_OPTIONS = "LINK_DIST_OPTIONS";
                public const string LINK_OBJECTS = "LINK_OBJECTS";
            }
            /// <summary>MapTypeFields values as the callers name them; spellings of one name are aliases.</summary>
            public enum MapTypeFields
            {
                FIELD_NAME = 1,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                ACCESS_LINK = 1,
                CREATE_LINK = 2,
                GENERATE_OTP = 3,
                REMOVE_LINK = 4,
                UPDATE_LINK = 5,
            }
            /// <summary>LinkOTP (columns of a link OTP) values as the callers name them; spellings of one name are aliases.</summary>
            public enum LinkOTP
            {
                OTP_ID = 1,
                STATUS = 2,
                VERIFIED_ON = 3,
            }
            /// <summary>LinkCopyValidationResponse (CAN_DOWNLOAD) values as the callers name them; spellings of one name are aliases.</summary>
            public enum LinkCopyValidationResponse
            {
                DISABLED = 0,
                ENABLED = 1,
            }
            /// <summary>Link_GenerateOTPFields (input columns of GenerateOTP) values as the callers name them; spellings of one name are aliases.</summary>
            public enum Link_GenerateOTPFields
            {
                RECIPIENT = 1,
                REGENERATE_OTP = 2,
            }
        }

        /// <summary>LinkCorrespondence values as the callers name them; spellings of one name are aliases.</summary>
        public enum LinkCorrespondence
        {
            CorrespondenceGroupDetails = 1,
            DeleteGroupCorrespondence = 2,
            ParentGroupCorrespondenceDetails = 3,
            UpdateParentCorrespondenceReferenceNumber = 4,
            UpdateRevCorrespondence = 5,
            ValidateCorrespondenceLink = 6,
        }

        /// <summary>LinkOTPStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum LinkOTPStatus
        {
            Resent = 1,
            Sent = 2,
        }

        /// <summary>ListOfTables values as the callers name them; spellings of one name are aliases.</summary>
        public enum ListOfTables
        {
            INPUT_MAIN = 1,
            LINK_ACCESS_DTLS = 2,
            LINK_ATTACHMENT_DETAILS = 3,
        }

        /// <summary>ListTemplate values as the callers name them; spellings of one name are aliases.</summary>
        public enum ListTemplate
        {
        }

        /// <summary>LiveCommenting groups the enums below.</summary>
        public static class LiveCommenting
        {
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                SendNewCommentAlert = 1,
                SendReplyOnCommentsAlert = 2,
                SendReplyToCommentAlert = 3,
            }
            /// <summary>ResourceType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResourceType
            {
                LIVECOMMENTSESSION = 2,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                LIVE_COMMENT = 1,
                LIVE_COMMENT_COMMENTER = 2,
                NOMINAL = 3,
            }
        }

        /// <summary>LiveCommentSessionResourceType values as the callers name them; spellings of one name are aliases.</summary>
        public enum LiveCommentSessionResourceType
        {
            Producer = 1,
        }

        /// <summary>LiveCommentSessionStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum LiveCommentSessionStatus
        {
            Open = 1,
        }

        /// <summary>LiveCriteria values as the callers name them; spellings of one name are aliases.</summary>
        public enum LiveCriteria
        {
            ALL = 1,
            MY_CHECKED_OUT = 2,
            MY_COMPLETED = 3,
            MY_DEL_AUTH = 4,
            MY_DELETED = 5,
            MY_DIRTY = 6,
            MY_IN_PROGRESS = 7,
            MY_PENDING = 8,
            MY_TASK_TRANSMITTALS = 9,
            MY_TRANSMITTALS = 10,
            MY_UNDER_REVIEW = 11,
            MY_VERIFY = 12,
            UNASSIGNED = 13,
        }

        /// <summary>Load groups the enums below.</summary>
        public static class Load
        {
            /// <summary>MessageList values as the callers name them (PROJ messages beside the module's own 1, 2 and 245 that CProjects.RemoveProject reads); spellings of one name are aliases.</summary>
            public enum MessageList
            {
                EnquiryTenderRelatedInfoExists = 250,
                OrderTenderRelatedInfoExists = 251,
            }
            /// <summary>SQLBank values as the callers name them (numbered in the PROJ bank beside Project.SQLBank, which CProjects.RemoveProject reads from the same module); spellings of one name are aliases.</summary>
            public enum SQLBank
            {
                GetInwardProjectBOMCleanup = 48,
                GetTender = 49,
            }
        }

        /// <summary>Lock groups the enums below.</summary>
        public static class Lock
        {
            /// <summary>Column values as the callers name them; spellings of one name are aliases.</summary>
            public enum Column
            {
                NONE = 0,
            }
        }

        /// <summary>LoggerCode values as the callers name them; spellings of one name are aliases.</summary>
        public enum LoggerCode
        {
            ERROR = 1,
        }

        /// <summary>LoggerType values as the callers name them; spellings of one name are aliases.</summary>
        public enum LoggerType
        {
            Error = 1,
        }

        /// <summary>LoggingMode values as the callers name them; spellings of one name are aliases.</summary>
        public enum LoggingMode
        {
            General = 1,
        }

        /// <summary>Login groups the enums below and the numbers callers read from it directly.</summary>
        public static class Login
        {
            public const string ADMIN = "ADMIN";
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                GetLoginNameByUserIds = 1,
            }
        }

        /// <summary>Login_MsgId values as the callers name them; spellings of one name are aliases.</summary>
        public enum Login_MsgId
        {
            UserDisabled = 1,
            UserNotFound = 2,
        }

        /// <summary>Logistics groups the enums below.</summary>
        public static class Logistics
        {
            /// <summary>Parameters values as the callers name them; spellings of one name are aliases.</summary>
            public enum Parameters
            {
                FILE_ID = 1,
                FileId = 2,
            }
            /// <summary>Table values as the callers name them; spellings of one name are aliases.</summary>
            public enum Table
            {
                TEMPLATE_HEADER = 1,
            }
        }

        /// <summary>LogLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum LogLevel
        {
            DEVELOPER = 1,
            eError = 2,
        }

        /// <summary>LogMail values as the callers name them; spellings of one name are aliases.</summary>
        public enum LogMail
        {
        }

        /// <summary>LogManager groups the enums below.</summary>
        public static class LogManager
        {
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                EXCEPTION = 9,
            }
        }

        /// <summary>LogOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum LogOperations
        {
            COMPLETE = 2,
            Complete = COMPLETE,
            COMPLETE_WF = 3,
            Correspondence = 4,
            CREATE = 5,
            Create = CREATE,
            CREATE_TRANSMITTAL = 6,
            DELETE = 7,
            Document = 8,
            Edit = 9,
            FileRegistration = 10,
            ISSUED = 11,
            OperatedonTaskRelatedFile = 13,
            PostRevisionChecklist = 14,
            RecordSubmission = 15,
            RecordUpdation = 16,
            RefreshWBS = 17,
            RelatedFileAdd = 18,
            RELEASE = 19,
            Release = RELEASE,
            Removed = 20,
            RemoveDocFromTrans = 21,
            RemoveWorkflow = 22,
            REOPEN = 23,
            RuleDescriptionUpdation = 24,
            Save = 25,
            SMT_UPDATED = 26,
            STRUCTURE_DATA_PRIVILEGE = 27,
            TASK_EVENT_LOG_CREATED = 28,
            TASK_EVENT_LOG_EDITED = 29,
            TASK_EVENT_LOG_REMOVED = 30,
            TaskInputLinksChanged = 31,
            TaskOutputLinksChanged = 32,
            TASK_RULE_PROGRESS_ASSIGNED = 33,
            TaskScheduled = 34,
            TaskStatusUpdated = 35,
            TRANSMITTAL = 36,
            TransmittalAdditionalModification = 37,
            TRANSMITTAL_REMOVED = 38,
            UNCOMPLETEDTASKSRESCHEDULED = 39,
            UPDATE = 40,
            UpdateWBS = 41,
            WBS_ASSETAPPROVAL = 42,
            WBSRevised = 43,
            WBSUpdate = 44,
            WorkflowPartyActivation = 45,
        }

        /// <summary>LogTables values as the callers name them; spellings of one name are aliases.</summary>
        public enum LogTables
        {
            DELETED = 1,
            MAIN = 2,
        }

        /// <summary>LogType values as the callers name them; spellings of one name are aliases.</summary>
        public enum LogType
        {
            DELETE = 1,
            Error = 2,
            System = 3,
            UPDATE = 4,
        }

        /// <summary>LogTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum LogTypes
        {
            eErrorLog = 1,
        }

        /// <summary>LotQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum LotQueries
        {
            GetAlertDetails = 1,
        }

        /// <summary>LOV values as the callers name them; spellings of one name are aliases.</summary>
        public enum LOV
        {
            kNo = 1,
            kYes = 2,
        }

        /// <summary>LOVType values as the callers name them; spellings of one name are aliases.</summary>
        public enum LOVType
        {
            Custom = 1,
        }

        /// <summary>LWorkflow values as the callers name them; spellings of one name are aliases.</summary>
        public enum LWorkflow
        {
        }
    }
}
