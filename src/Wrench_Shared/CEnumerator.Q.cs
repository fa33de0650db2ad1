using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>QAMasters values as the callers name them; spellings of one name are aliases.</summary>
        public enum QAMasters
        {
            SRC_USER_DETAILS = 1,
            USERPWD_PASSWORD_CHK = 2,
            USERPWD_RESET_PROPERTY = 3,
        }

        /// <summary>QC groups the enums below.</summary>
        public static class QC
        {
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                QUERY_GET_LCS = 1,
            }
        }

        /// <summary>QRStages values as the callers name them; spellings of one name are aliases.</summary>
        public enum QRStages
        {
            Submit = 1,
            Vendor = 2,
        }

        /// <summary>Queries groups the enums below and the numbers callers read from it directly.</summary>
        public static class Queries
        {
            public const int BIZ_DOC_TRANSMITTAL_QUERY_GROUP_DBQ_TRANS_DOCS = 23;
            public const int IDOC_MST_QUERY_GROUP_DBQ_DOC_AND_PROJECT = 24;
            public const int BIZ_DOC_TRANSMITTAL_QUERY_GROUP_DBQ_TRANS_DOCS_FOR_REPLACE = 25;
            public const int IDOC_MST_QUERY_GROUP_DBQ_IDOC_MST_BY_DOCID = 26;
            public const int IDOC_MST_QUERY_GROUP_DBQ_DOCS_WITH_PENDING_QUEUE = 27;
            public const int TASK_MST_QUERY_GROUP_DBQ_CONT_MAT_FOR_REPAIR = 28;
            public const int BIZ_DOC_TRANSMITTAL_QUERY_GROUP_DBQ_DOCUMENT_TRANSMITTED = 29;
            public const int BIZ_DOC_TRANSMITTAL_QUERY_GROUP_DBQ_DOCUMENT_ESG_SUBMITTED_PENDING = 30;
            public const int ALLOW_NOT_SATISFIED = 1;
            public const int ALLOW_OVER_RIDE = 2;
            public const int CheckInvitedUser = 3;
            public const int CREATE_CHECK_LIST_GROUP_LINK = 4;
            public const int DELETE_RISK_ACTION = 30004;
            public const int DELETE_RISK_ACTION_OWNER = 6;
            public const int DELETE_RISK_ACTION_STATUS = 7;
            public const int DELETE_TENDER_TECHNICAL_APPROVAL_BID_EVAL = 8;
            public const int GET_CHECKLIST = 9;
            public const int GetEmailFlagValues = 10;
            public const int GetMinuteDetails = 11;
            public const int GetOTP = 12;
            public const int GET_RISK_ACTION_DETAIL_FOR_VALIDATION = 13;
            public const int GET_RISK_ACTION_DETAILS = 14;
            public const int InsertMinuteCommentHistory = 15;
            public const int InsertMinuteHistory = 30005;
            public const int InsertMinuteStatus = 17;
            public const int InsertOTPDtl = 18;
            public const int InsertOTPLeg = 19;
            public const int SelectTenderStatusIdFromTender = 20;
            public const int tender_prevent_delete_orderform = 21;
            public const int Update_OTP_Counter = 22;
            /// <summary>PACKAGE values as the callers name them; spellings of one name are aliases.</summary>
            public enum PACKAGE
            {
                GetFailedPackages = 1,
                GetNextId = 2,
                GetPackageDocuments = 3,
                GetPackageHeader = 4,
                GetPackageReviewers = 5,
                GetPackageReviewHistory = 6,
                GetPackageTransUsers = 7,
                GetUnapprovedPackages = 8,
                GetUnapprovedPackagesCount = 9,
                GetUnassignedPackages = 10,
                GetUnassignedPackagesCount = 11,
                UpdatePackageSubId = 12,
                // The count of GetFailedPackages' list, as GetPackageWorkspace's FailedWork asks it (it named GetUnapprovedPackagesCount, whose statuses it lacks)
                GetFailedPackagesCount = 13,
            }
        }

        /// <summary>QUERIES values as the callers name them; spellings of one name are aliases.</summary>
        public enum QUERIES
        {
            GetCorrespondenceDocWorkorderList = 30152,
            UpdateCorrespondenceParentReferenceNumber = 2,
        }

        /// <summary>Query values as the callers name them; spellings of one name are aliases.</summary>
        public enum Query
        {
            BID_AUTO_CLOSE_GETLIST = 1,
            BID_DETAILS_GET_BIDSBYTENDER = 2,
            GetDurationDayCount = 3,
            GetDurationNextDate = 4,
            GetDurationPreviousDate = 5,
            GetEMailIdsView = 6,
            GetEMailIdsWithSearch = 7,
            MAIL_GETPROCESSCONFIG = 8,
            MAIL_ICONBATCHINGSETOFRECIPIENTS = 9,
            MAIL_ICONUPDATEBATCHMAILID = 10,
            MAIL_INTERFOLDERINFOFORBATCHMAIL = 11,
            MAIL_UPDATEMAILCONTENT = 12,
        }

        /// <summary>QUERY_DEFINITIONS values as the callers name them; spellings of one name are aliases.</summary>
        public enum QUERY_DEFINITIONS
        {
            GET_COMMITMENT_ID_FOR_PAYMENT_TERM = 1,
            GET_HEADER_LINEITEM_DATES = 2,
            GET_LINEITEM_COMMITMENT_CONTENTS = 3,
            GET_SUM_PAYMENTS_FOR_OBJECT = 4,
            GET_SUM_PAYMENT_TERM_DATES = 5,
        }

        /// <summary>QueryBank groups the enums below.</summary>
        public static class QueryBank
        {
            /// <summary>SQLManager_7 values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLManager_7
            {
                ApplicationException = 1,
                GetOriginalTaskidList = 30153,
                GetOriginalTaskList = 3,
                MP_ORIGINAL_TASKID = 4,
                NoGetOriginalTaskWBS = 5,
                NoGetTaskListSSP = 6,
                NoGetWBSHeaderDetailsSP = 7,
                NoGetWBSNotificationContentsSP = 8,
                NoGetWBSUsersDetailsSP = 9,
                NoTaskDetails = 10,
            }
        }

        /// <summary>QueryCenter groups the enums below.</summary>
        public static class QueryCenter
        {
            /// <summary>DataTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum DataTypes
            {
            }
        }

        /// <summary>QueryCode values as the callers name them; spellings of one name are aliases.</summary>
        public enum QueryCode
        {
            DM660_IsEntityPINValidationReqd = 30154,
        }

        /// <summary>QueryIndex values as the callers name them; spellings of one name are aliases.</summary>
        public enum QueryIndex
        {
            DELETE_DOC_NUM_TEMPLATE = 30155,
            DELETE_EMPLOYEE_BOOKING = 30156,
            DELETE_EMPLOYEE_BOOKING_MS = 30157,
            DELETE_EQUIPMENT_BOOKING = 4,
            DELETE_EQUIPMENT_BOOKING_MS = 5,
            DELETE_MATERIAL_BOOKING = 30158,
            DELETE_MATERIAL_BOOKING_MS = 17,
            GET_DOC_NUM_TEMPLATE_COUNT = 8,
            GET_NUMBERING_TEMPLATE_LIST_IDS = 9,
            GET_ORDER_INFO = 30159,
        }

        /// <summary>QueryList values as the callers name them; spellings of one name are aliases.</summary>
        public enum QueryList
        {
            RING_GET_MASTER_MAIL_INFO = 30160,
        }

        /// <summary>QueryType values as the callers name them; spellings of one name are aliases.</summary>
        public enum QueryType
        {
            CLOSURE_USER_CHECK = 1,
            GET_NCR_LOCAL_RELAXED = 2,
            GET_WBS_BY_ORDER_ID_TASK_ID_CANCEL_FLAG = 3,
            GET_WBS_BY_TASK_ID_CANCEL_FLAG = 4,
            NCR_CLOSURE_USERS_CHECK = 5,
            NCR_DOCS_CHECK = 6,
            NCR_NOTIFICATION_USERS_CHECK = 7,
            NCR_RESOLVE_USERS_CHECK = 8,
            NCR_TASK_DELTA_CHECK = 9,
            NCR_TASKS_CHECK = 10,
        }

        /// <summary>Queues values as the callers name them; spellings of one name are aliases.</summary>
        public enum Queues
        {
            CheckIn = 1,
            InuseDoc = 2,
        }

        /// <summary>QueueType values as the callers name them; spellings of one name are aliases.</summary>
        public enum QueueType
        {
            /// <summary>The plain transmittal queue (ManageTransmitalQueue): CWorkflow.ProcessRoute's default queue type for a stage that is
            /// neither gate keeping nor multiple doers, and the one AttachTransmittalDocs seeks (assignee 2) for a transmittal of
            /// any category but 2 and 3.</summary>
            TRANSMITTAL = Transmittal.QueueType.DistributionWithoutSendCC,
        }

        /// <summary>Quote groups the enums below.</summary>
        public static class Quote
        {
            /// <summary>SQLBank values as the callers name them (numbered in the PROJ bank beside Project.SQLBank, which CProjects.RemoveProject reads from the same module); spellings of one name are aliases.</summary>
            public enum SQLBank
            {
                GetQuotation = 50,
            }
        }
    }
}
