using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>IDC groups the enums below.</summary>
        public static class IDC
        {
            /// <summary>Category values as the callers name them; spellings of one name are aliases.</summary>
            public enum Category
            {
                // ValidatePublishTender's event types: "1 is a tender and 2 is an approval", its literals beside these names.
                Tender = 1,
                Approval = 2,
            }
            /// <summary>OrderStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum OrderStatus
            {
                CLOSED = 1,
            }
        }

        /// <summary>IDCTenderStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum IDCTenderStatus
        {
            // The status ValidatePublishTender takes an approval (category 2) in: the one PublishTender publishes from, which
            // SubmitTender (and CreateReverseBid through it) writes.
            NEGOTIATION = Tender.TenderStatus.SUBMITTED,
        }

        /// <summary>IDCTenderVendorStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum IDCTenderVendorStatus
        {
            CONFIRMED = 1,
            INVITED = 2,
            ISSUINGCOMPANY = 3,
            WAITING = 4,
        }

        /// <summary>Ideation groups the enums below.</summary>
        public static class Ideation
        {
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                NONE = 0,
            }
        }

        /// <summary>Level of a message of the normal process (CMessage level 1).</summary>
        public const int iDEFAULT_PROC = 1;

        /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
        public enum Identifiers
        {
            ID_CUST_UI_VIEW_LINK = 13,
            NA = 16,
            NEXT_DELEGATION_ID = 17,
            TEMPLATE_ID = 27,
            TEMPLATE_OPERATION_ID = 28,
        }

        /// <summary>IdentifierType values as the callers name them; spellings of one name are aliases.</summary>
        public enum IdentifierType
        {
            ZeroD = 1,
        }

        /// <summary>IDmsStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum IDmsStatus
        {
            IntReleased = 1,
        }

        /// <summary>IFFailedinFieldsObjectType values as the callers name them; spellings of one name are aliases.</summary>
        public enum IFFailedinFieldsObjectType
        {
            FIZ_ORGANIZATION = 1,
            FIZ_PERSONNEL = 2,
            ORDERSTEP = 3,
            ORD_WORKORDER = 4,
        }

        /// <summary>The value an id holds until a valid one is read.</summary>
        public const int iINVALID = -1;

        /// <summary>ImageSize values as the callers name them; spellings of one name are aliases.</summary>
        public enum ImageSize
        {
            Default = 64, // CDocument_LiveCommentingNotification.ManageThumbnail: "iSize = 64; // default" when no SIZE is given
        }

        /// <summary>Inbox values as the callers name them; spellings of one name are aliases.</summary>
        public enum Inbox
        {
        }

        /// <summary>IncategoryBank values as the callers name them; spellings of one name are aliases.</summary>
        public enum IncategoryBank
        {
            IncategoryTaskObj = 1,
        }

        /// <summary>IncomingTransmittal groups the enums below.</summary>
        public static class IncomingTransmittal
        {
            /// <summary>Emails values as the callers name them; spellings of one name are aliases.</summary>
            public enum Emails
            {
                OTP_MAIL_EXTERNAL = 1,
            }
            /// <summary>Process values as the callers name them; spellings of one name are aliases.</summary>
            public enum Process
            {
                OTP_PROCESS = 1,
            }
        }

        /// <summary>InfoLevel values as the callers name them; spellings of one name are aliases.</summary>
        public enum InfoLevel
        {
            Error = 1,
        }

        /// <summary>InputAddPackageUsers values as the callers name them; spellings of one name are aliases.</summary>
        public enum InputAddPackageUsers
        {
            LOGIN_NAME = 1,
            PLAN_FINISH_DATE = 2,
            PROCESS_ID = 3,
            SEQUENCE = 4,
            TYPE = 5,
        }

        /// <summary>InputAttachNewPackageDoc values as the callers name them; spellings of one name are aliases.</summary>
        public enum InputAttachNewPackageDoc
        {
            DOC_VERSION_NO = 1,
            IDOC_ID = 2,
            INT_REV_NO = 3,
            PROCESS_ID = 4,
        }

        /// <summary>InputBetaType values as the callers name them; spellings of one name are aliases.</summary>
        public enum InputBetaType
        {
            Dollar = 1,
            Proportion = 2,
        }

        /// <summary>InputCreatePackage values as the callers name them; spellings of one name are aliases.</summary>
        public enum InputCreatePackage
        {
            APPROVAL_DUE_ON = 1,
            COMPLETION_DUE_ON = 2,
            DESCRIPTION = 3,
            LCS_CODE = 4,
            LEAD_REVIEWER = 5,
            ORDER_ID = 6,
            PACKAGE_CATEGORY = 7,
            PACKAGE_NUMBER = 8,
            PACKAGE_TYPE = 9,
            PROCESS_ID = 10,
            TRANS_CATEGORY = 11,
            TRANS_DESCRIPTION = 12,
            TRANS_REAMARKS = 13,
            TRANS_TYPE = 14,
        }

        /// <summary>InputCreateTransUsers values as the callers name them; spellings of one name are aliases.</summary>
        public enum InputCreateTransUsers
        {
            LOGIN_NAME = 1,
            PROCESS_ID = 2,
            TYPE = 3,
        }

        /// <summary>InputMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum InputMessages
        {
            INPUTDATASET = 1,
        }

        /// <summary>INPUTNode values as the callers name them; spellings of one name are aliases.</summary>
        public enum INPUTNode
        {
            INPUT_MAIN = 1,
        }

        /// <summary>InputObjects values as the callers name them; spellings of one name are aliases.</summary>
        public enum InputObjects
        {
            CURR_ROUTING_ID = 1,
            OBJECT_ID = 2,
            PROCESS_ID = 3,
            ROUTING_ID = 4,
            ROUTING_SUB_ID = 5,
        }

        /// <summary>Inputs values as the callers name them; spellings of one name are aliases.</summary>
        public enum Inputs
        {
            INPUT_ADD_ROLE_COST = 1,
            INPUT_MAIN = 2,
            INPUT_REMOVE_ROLE_COST = 3,
            INPUT_UPDATE_ROLE_COST = 4,
        }

        /// <summary>InputSheetVendorsAddEmailAddressColumns values as the callers name them; spellings of one name are aliases.</summary>
        public static class InputSheetVendorsAddEmailAddressColumns
        {
            public const string COMPANY = "COMPANY";
            public const string DESIGNATION = "DESIGNATION";
            public const string EMAIL_ADDRESS = "EMAIL_ADDRESS";
            public const string EMAIL_NAME = "EMAIL_NAME";
        }

        /// <summary>InputSheetVendorsColumns values as the callers name them; spellings of one name are aliases.</summary>
        public static class InputSheetVendorsColumns
        {
            public const string OBJECT_ID = "OBJECT_ID";
            public const string OBJECT_SUB_TYPE = "OBJECT_SUB_TYPE";
            public const string OBJECT_TYPE = "OBJECT_TYPE";
            public const string PROCESS_ID = "PROCESS_ID";
        }

        /// <summary>InputSheetVendorsMainColumns values as the callers name them; spellings of one name are aliases.</summary>
        public static class InputSheetVendorsMainColumns
        {
            public const string OBJECT_ID = "OBJECT_ID";
            public const string OBJECT_SUB_TYPE = "OBJECT_SUB_TYPE";
            public const string OBJECT_TYPE = "OBJECT_TYPE";
        }

        /// <summary>InputSheetVendorsRemoveEmailAddressColumns values as the callers name them; spellings of one name are aliases.</summary>
        public static class InputSheetVendorsRemoveEmailAddressColumns
        {
            public const string EMAIL_ADDRESS = "EMAIL_ADDRESS";
            public const string EMAIL_ADDRESS_ID = "EMAIL_ADDRESS_ID";
        }

        /// <summary>InputSheetVendorsUpdateEmailAddressColumns values as the callers name them; spellings of one name are aliases.</summary>
        public static class InputSheetVendorsUpdateEmailAddressColumns
        {
            public const string COMPANY = "COMPANY";
            public const string DESIGNATION = "DESIGNATION";
            public const string EMAIL_ADDRESS = "EMAIL_ADDRESS";
            public const string EMAIL_ADDRESS_ID = "EMAIL_ADDRESS_ID";
            public const string EMAIL_NAME = "EMAIL_NAME";
        }

        /// <summary>InputTablesDeleteView values as the callers name them; spellings of one name are aliases.</summary>
        public enum InputTablesDeleteView
        {
            INPUT_MAIN = 1,
        }

        /// <summary>InputTablesUpdateView values as the callers name them; spellings of one name are aliases.</summary>
        public enum InputTablesUpdateView
        {
            INPUT_CRITERIA_ADD = 1,
            INPUT_CRITERIA_ADD_KEYVALUE = 2,
            INPUT_CRITERIA_REMOVE = 3,
            INPUT_MAIN = 4,
            INPUT_VIEW_USER_DEFAULTS_ADD = 5,
        }

        /// <summary>InputVendorsEmailAddressSheetColumns values as the callers name them; spellings of one name are aliases.</summary>
        public static class InputVendorsEmailAddressSheetColumns
        {
            public const string EMAIL_ADDRESS = "EMAIL_ADDRESS";
            public const string EMAIL_ADDRESS_ID = "EMAIL_ADDRESS_ID";
        }

        /// <summary>InputVendorsUpdateEmailAddressSheetColumns values as the callers name them; spellings of one name are aliases.</summary>
        public static class InputVendorsUpdateEmailAddressSheetColumns
        {
            public const string EMAIL_ADDRESS = "EMAIL_ADDRESS";
        }

        /// <summary>IntegrationManager values as the callers name them; spellings of one name are aliases.</summary>
        public enum IntegrationManager
        {
            FETCH_TABLE_BY_FIELD_CATEGORY_AND_TYPE = 1,
        }

        /// <summary>Interface groups the enums below.</summary>
        public static class Interface
        {
            /// <summary>CMsg values as the callers name them; spellings of one name are aliases.</summary>
            public enum CMsg
            {
                CONTACT_NOT_FOUND = 1,
            }
            /// <summary>CSQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum CSQL
            {
                GET_CONTACTS_BY_IDS = 1,
            }
        }

        /// <summary>Internal groups the enums below.</summary>
        public static class Internal
        {
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                UpdateMail = 1,
            }
        }

        /// <summary>Interval values as the callers name them; spellings of one name are aliases.</summary>
        public enum Interval
        {
            // PAYMENT_DISTRIBUTION_INTERVAL, passed on as Task.BetaTimeInterval: DAYS takes a week start (0-6) as a week does.
            DAYS = 0,
            MONTH = 1,
        }

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int InvalideOperationRoute = 15;

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int InvalideOperationRouteGroup = 14;

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int InvalideOriginId = 13;

        /// <summary>Number of an XAMW_BIZ query (Bank/XAMW_BIZ).</summary>
        public const int InvalidGroupOperation = 2;

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int InvalidModuleSelect = 16;

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int InvalidUserCalendarId = 4;

        /// <summary>Number of an XAMW_BIZ message (Messages/XAMW_BIZ).</summary>
        public const int InvalidUserId = 3;

        /// <summary>Number of an XAMW_BIZ query (Bank/XAMW_BIZ).</summary>
        public const int InvalidUserOperation = 1;

        /// <summary>
        /// iObjectType values as the callers name them; spellings of one name are aliases. CUtility.isValidObject compares
        /// them with the object types its callers pass, Objects values (the QR code's, checked against Objects), so the
        /// members named as Objects members are those values; AreaMap and TimeLog, which no Objects member names, keep theirs.
        /// </summary>
        public enum iObjectType
        {
            AreaMap = 1,
            BOM = Objects.BOM,
            Document = Objects.DOCUMENT,
            Part = Objects.PART,
            Project = Objects.PROJECT,
            Task = Objects.TASK,
            TimeLog = 7,
            Transmittal = Objects.TRANSMITTAL,
            User = Objects.USER,
            WBS = Objects.WBS,
        }

        /// <summary>IpAddressType values as the callers name them; spellings of one name are aliases.</summary>
        public enum IpAddressType
        {
            IPv4 = 1,
            IPv6 = 2,
        }

        /// <summary>IR groups the enums below.</summary>
        public static class IR
        {
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                GET_FILEDATA_TO_CHECK_INT_REV_NO = 1,
            }
        }

        /// <summary>IsProjectEnquiry values as the callers name them; spellings of one name are aliases.</summary>
        public enum IsProjectEnquiry
        {
            Project = 1,
        }

        /// <summary>Issue groups the enums below and the numbers callers read from it directly.</summary>
        public static class Issue
        {
            public const int ApproveStatus = 8;
            public const int GetIssueNotifyDetails = 2;
            public const int GetNotifyIssueMailUsers = 3;
            public const int IssueNotifyFailed = 4;
            public const int Notification = 5;
            public const int NotifyIssue = 6;
            public const int UpdateSetIssueNotifyStatus = 7;
            /// <summary>DefectData values as the callers name them; spellings of one name are aliases.</summary>
            public enum DefectData
            {
                DataIssue = 1,
            }
            /// <summary>IssueStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum IssueStatus
            {
                /// <summary>CDefectManagement.NotifyIssue (NotifyIssue) reads Submitted as 1; an approved issue is open, 2 (GetStatusMessage).</summary>
                Submitted = 1,
                Approved = 2,
            }
            /// <summary>MailOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailOperations
            {
                NotifyIssueApprover = 1,
                NotifyIssueUsers = 2,
            }
        }

        /// <summary>ISSUE_HDR_mapper values as the callers name them; spellings of one name are aliases.</summary>
        public enum ISSUE_HDR_mapper
        {
            ISSUE_ID = 1,
            ISSUE_REF_NO = 2,
            ORDER_ID = 3,
        }

        /// <summary>IssueBank values as the callers name them; spellings of one name are aliases.</summary>
        public enum IssueBank
        {
            IssueObj = 1,
        }

        /// <summary>IssueGroup groups the enums below.</summary>
        public static class IssueGroup
        {
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                ADD_ISSUE_GROUP_CLOSURE_USER = 1,
                ADD_ISSUE_GROUP_NOTIFY_USER = 2,
                ADD_ISSUE_GROUP_RESOLVE_USER = 3,
                GET_ISSUE_GROUP = 4,
                UPDATE_ISSUE_GROUP_SimpleSetStatement = 5,
            }
        }

        /// <summary>IssueList groups the enums below.</summary>
        public static class IssueList
        {
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                AssignUser = 1,
                CategoryChange = 2,
                MileStoneChange = 3,
                NotificationReminder = 4,
                NotificationTrigger = 5,
                RCAChange = 6,
                ResourceChange = 7,
                StatusChange = 8,
                SubCategoryChange = 9,
                UnassignUser = 10,
                MovetoRouteMap = 20169,
                Submit = 20170,
                Accept = 20171,
                Approve = 20172,
                Finalise = 20173,
                ReRouteSnag = 20174,
                MarkasLinked = 20175,
                CustomerReject = 20176,
            }
            /// <summary>NotificationActionee values as the callers name them; spellings of one name are aliases.</summary>
            public enum NotificationActionee
            {
            }
            /// <summary>PROPERTYTYPE values as the callers name them; spellings of one name are aliases.</summary>
            public enum PROPERTYTYPE
            {
                ORDER_ID = 1,
                SPECIALISATION_ID = 2,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                AddEdit = 1,
                /// <summary>The right to create an issue group: the issue list's Create right.</summary>
                CanCreateIssue = CREATE,
                CREATE = 3,
                DIRECT_ACCESS = 4,
                Edit = 5,
                IssueListView = 6,
                NONE = 0,
                OBJECT_LEVEL = 7,
                /// <summary>The right to update an issue group: the issue list's Edit right.</summary>
                PERFORM_UPDATE = Edit,
                R = 9,
                TASK_MAKE = 10,
            }
        }

        /// <summary>Item groups the enums below.</summary>
        public static class Item
        {
            /// <summary>Statuses values as the callers name them; spellings of one name are aliases.</summary>
            public enum Statuses
            {
                ACTIVE = 1,
                INACTIVE = 2,
            }
        }

        /// <summary>ItemAdditional values as the callers name them; spellings of one name are aliases.</summary>
        public enum ItemAdditional
        {
        }

        /// <summary>ItemPackage values as the callers name them; spellings of one name are aliases.</summary>
        public enum ItemPackage
        {
        }

        /// <summary>ItemStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum ItemStatus
        {
            ADDED = 0, // a component nothing holds: ValidateManageBOQ removes only a BOQ_ITEM_STATUS of 0
        }

        /// <summary>ItemType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ItemType
        {
            FILE_ATTACHMENT = 1,
            FOLDER_ITEM = 2,
            PROJECT = 3,
        }
    }
}
