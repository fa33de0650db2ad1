using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
    }

    public partial class CEnumeratorBase
    {
        /// <summary>JMS groups the enums below and the numbers callers read from it directly: ValidateManageJMS's MARITIME
        /// messages, numbered from 101 apart from the message numbers 2, 4, 6 and 8 it names itself.</summary>
        public static class JMS
        {
            public const int AlreadyPosted = 101;
            public const int ATTACHMENT_DESCRIPTION_MISSING = 102;
            public const int CommitmentIdCantChange = 103;
            public const int CompletedOrderProject = 104;
            public const int DESCRIPTION_MISSING = 105;
            public const int DifferentCommitmentOrigin = 106;
            public const int DOCUMENT_NOT_EXISTS = 107;
            public const int DuplicateAttachments = 108;
            public const int DuplicateBOQ = 109;
            public const int DuplicateJMS_REF_NO = 110;
            public const int EditNotAllowed = 111;
            public const int INVALID_COMMITMENT_BOQ_ITEM = 112;
            public const int JMSAPPROVALSUBMITQTY = 113;
            public const int JMSAPPROVALVALQTYZERO = 114;
            public const int JMSQTYCOMMITMENTQTY = 115;
            public const int JMSQTYCOMMITMENTQTYBAL = 116;
            public const int JMSQTYZERO = 117;
            public const int JMS_SUBMIT_QTY_MISSING = 118;
            public const int OBJECT_FILE_INVALID = 119;
            public const int VALIDATE_COMMITMENT_BOQ = 120;
            public const int VALIDATE_COMMITMENT_ORIGIN = 121;
            public const int VALIDATE_MANAGE_JMS = 122;
            public const int VALIDATE_POST_AGAINST_OTH_JMS = 123;
            public const int VALIDATE_USER_DETAILS = 124;
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                GET_JMS_LIST_EXCEPTION = 1,
                KEY_PARAM_MISSING = 2,
            }
            /// <summary>SQLId values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLId
            {
                JMS_LIST = 1,
            }
        }
    }

    public partial class CEnumerator
    {

        /// <summary>JointMeasurementSheet groups the enums below.</summary>
        public static class JointMeasurementSheet
        {
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                JMSId = JOINT_MEASUREMENT_SHEET_ID,
                JMSItem = JOINT_MEASUREMENT_SHEET_ITEM_ID,
                JOINT_MEASUREMENT_SHEET_ID = 1,
                JOINT_MEASUREMENT_SHEET_ITEM_ID = 2,
                OPERATION_LOG_ID = 3,
            }
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                JMSDefault = 1,
                JMSMailBasic = 2,
            }
            /// <summary>MsgId values as the callers name them; spellings of one name are aliases.</summary>
            public enum MsgId
            {
                EMPTY = 1,
                EQUIPMENTDETAILSINVALID = 2,
                EXCEPTION = 3,
                INVALIDINPUT = 4,
                JOBCARDAPPROVEDNOTOBEMODIFIED = 5,
                JOBCARDEMPTY = 6,
                JOBCARDITEMNOTEXIST = 7,
                JOBCARDORDERNOTAPPROVED = 8,
                ORIGINNOTSELECTED = 9,
                PMCQTYNOTEXIST = 10,
                SUBMITTEDQTYEXCEEDED = 11,
                SUBMITTEDQTYMORETHANCOMMITTED = 12,
                WORKSPECNOTENTERED = 13,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                ApproveJMS = 1,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                Approve = 1,
                Approve_JMS = 2,
                CAN_READ_JOINTMEASUREMENTSHEET = 3,
                CreateNew = 4,
                Delete = 5,
                isEdit = 6,
                isPost = 7,
                isUnPost = 8,
                ReadAccess = 9,
                Reject = 10,
                Submit = 11,
                UpdateNonDelete = 12,
            }
            /// <summary>Numbers of the joint measurement sheet reads in the SQL bank.</summary>
            public enum SQL
            {
                GET_JMS = 1,
                GET_JMS_ATTACHMENT = 2,
                GET_JMS_ITEMS = 3,
                GET_JMS_REFERENCE = 4,
            }
        }
    }
}
