using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>ObjCommon values as the callers name them; spellings of one name are aliases.</summary>
        public enum ObjCommon
        {
            // 1 is also CTender.ReviseBid's Bid_Revise_Not_Allowed (its only user): its caught failures take TenderError.ExceptionOccured's text
            Exception = 5,
            ReceiveError = 2,
        }

        /// <summary>Object groups the enums below and the numbers callers read from it directly.</summary>
        public static class Object
        {
            public const int INFO_PERSON = 1;
            public const int JMS = 2;
            public const int kDOC = 3;
            public const int kREV = 4;
            public const int kRTC = 5;
            public const int kSCNE = 6;
            public const int kSCNR = 7;
            public const int kTKL = 8;
            public const int kTKLSummary = 9;
            public const int kTRL = 10;
            public const int kTUR = 11;
            public const int OPSORDER = 12;
            public const int ORD_WORKORDER = 13;
            public const int ORG_Organization = 14;
            public const int ORG_ORGANIZATIONCODES = 15;
            public const int PackageMgmt = 16;
            public const int PRODPROC = 17;
            public const int Project_Tank = 18;
            public const int PROJ_PROJECTCODE = 19;
            public const int SEC_Chemical = 20;
            public const int SEC_Collection = 21;
            public const int Vendor = 22;
            /// <summary>Document groups the enums below.</summary>
            public static class Document
            {
                /// <summary>Attachment groups the enums below.</summary>
                public static class Attachment
                {
                    /// <summary>AssociationType values as the callers name them; spellings of one name are aliases.</summary>
                    public enum AssociationType
                    {
                        iDocs = 1,
                        Transmittal = 2,
                    }
                    /// <summary>AttachmentType: how a file came to a document (AUTO_ATTACH: 1 attached by the system, 0 by the user).</summary>
                    public enum AttachmentType
                    {
                        NonAutoAttachment = 0,
                        AutoAttachment = 1,
                    }
                }
                /// <summary>Mail groups the enums below.</summary>
                public static class Mail
                {
                    /// <summary>Provider values as the callers name them; spellings of one name are aliases.</summary>
                    public enum Provider
                    {
                        Default = 1,
                        iCloud = 2,
                    }
                }
            }
        }

        /// <summary>ObjectCharClassLinkType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ObjectCharClassLinkType
        {
            ACCESSORY = 1,
            AUTH_EMPLOYEE = 2,
            COMPANY = 3,
            CUST_FEEDBACK_EMAIL = 4,
            CUSTOMER = 5,
            DELIVERY_EMAIL = 6,
            EMPLOYEE = 7,
            FIXED_ASSET = 8,
            IOT_COMM_LINKS = 9,
            IOT_DEVICES = 10,
            PRODUCT = 11,
            STORE = 12,
            SUPPLIER = 13,
            TEST_EQUIPMENT = 14,
        }

        /// <summary>ObjectCode values as the callers name them; spellings of one name are aliases.</summary>
        public enum ObjectCode
        {
            BID_ATTACHMENT = 1,
            BID_DETAILS = 2,
            PO_LIST = 3,
        }

        /// <summary>ObjectColumns: the columns of a task rule (WBS_TASK_RULES) that a fixed rule's actual date overrides, as CWorkBreakdownStructure.UpdateTaskRule names them.</summary>
        public static class ObjectColumns
        {
            public const string AppStatCode = "APP_STAT_CODE";
            public const string AssociationType = "ASSOCIATION_TYPE";
            public const string CompletionPercentage = "COMPLETION_PERCENTAGE";
            public const string DocGenoKey = "DOC_GENO_KEY";
            public const string DocumentAttached = "DOCUMENT_ATTACHED";
            public const string IntrStatCode = "INTR_STAT_CODE";
            public const string LifecyCode = "LCS_CODE";
            public const string LinkType = "LINK_TYPE";
            public const string UserRevNo = "USER_REV_NO_VALUE";
            public const string WFTeamID = "WF_TEAM_ID";
        }

        /// <summary>ObjectID values as the callers name them; spellings of one name are aliases.</summary>
        public enum ObjectID
        {
            SYS_MODULE_LIST = 1,
        }

        /// <summary>ObjectLockStatus values as the callers name them; spellings of one name are aliases. CanObjectCreateCR
        /// (CChangeManagement.RejectCR) reads them on PART_STATUS and BOM_STATUS: checked in is the approved part ManagePart's APPROVE
        /// writes (ValidateCreateCR: "Only approved parts can be revised"); pending in its workflow is the part waiting for
        /// approval or rejection. BomStatus, the names ValidateCreateCR reads on both columns, are these values.</summary>
        public enum ObjectLockStatus
        {
            CheckedIn = Part.Status.Approved,
            Pending = PartStatusDetails.Waiting_for_approval,
        }

    }

    public partial class CEnumeratorBase
    {
        /// <summary>ObjectProperty values as the callers name them; spellings of one name are aliases.</summary>
        public enum ObjectProperty
        {
        }
    }

    public partial class CEnumerator
    {

        /// <summary>ObjectSQLBank values as the callers name them; spellings of one name are aliases.</summary>
        public enum ObjectSQLBank
        {
            ValidateTaskIdEntry = 1,
        }

        /// <summary>ObjectsSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum ObjectsSQL
        {
            GET_OBJECT_CUSTOM_PROPERTIES = 1,
        }

        /// <summary>ObjectStatus values as the callers name them; Closed (WBS) and CLOSED (risk actions) are read for different columns, so they are not aliases.</summary>
        public enum ObjectStatus
        {
            /// <summary>The STATUS IssueTask writes on the task it closes: a closed task's WBS_DETAILS.STATUS, as Task.Status.Closed (it was 1, a scheduled task's).</summary>
            Closed = (int)Task.Status.Closed,
            /// <summary>The spelling only CloseRiskAction writes (RISK_ACTION_STATUS, RISK_ACTIONEE_STATUS): the risk action's closed status.</summary>
            CLOSED = (int)RiskActionStatus.Closed,
        }

        /// <summary>ObjectSubType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ObjectSubType
        {
            AutoGeneratedFolders = 1,
            DocCorr = 2,
            Generic = 3,
        }

        /// <summary>ObjectSubTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ObjectSubTypes
        {
            AdHocAttachment = 1,
            Attachment = 2,
            DocumentAttachment = 3,
            InboxAttachment = 4,
            Main_InAttachment = 5,
            NoteAttachment = 6,
            OutboxAttachment = 7,
            ReadsAttachment = 8,
            Supporting_InAttachment = 9,
        }

        /// <summary>ObjectType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ObjectType
        {
            ATTACHMENT = 1,
            BUDGET_LINEITEM = 2,
            ChangeNote = 3,
            ChangeProposal = 4,
            CIRCULAR = 5,
            COMPONENT = 6,
            CORRESPONDENCE = 7,
            CWorkFlowDesignMaster = 8,
            DOC = 9,
            DOCUMENT = (int)Objects.DOCUMENT,
            Document = DOCUMENT,
            DOCUMENT_IN = 11,
            DRAWING = 12,
            eTimeLogs = 13,
            Folder_CorrespondenceFolder = 14,
            FORM = 15,
            FRAMEWORK_CONTRACT = 16,
            IMPLEMENTATION = 17,
            IMPORT = 18,
            /// <summary>A certificate of payment's attachment of a file (ValidateManageCOP checks it in FILE_INDEX): ManageCOP stores it as
            /// Objects.Document, an upload or the stored file it names; PlainDocumentFile is an attachment of a document.</summary>
            IntegratedFile = DOCUMENT,
            Issue = 20,
            JOC = 21,
            Manufacturer = 22,
            MASTER_DRAWING = 23,
            MEETING = 24,
            NOTES = 25,
            Order = 26,
            OTHER_OPPORTUNITY = 27,
            PART = (int)Objects.PART,
            Part = PART,
            PlainDocumentFile = 29,
            PRODUCT_STRUCTURE = (int)Objects.PRODUCTSTRUCTURE,
            ProductStructure = PRODUCT_STRUCTURE,
            PROJECT = (int)Objects.PROJECT,
            Radar = 32,
            REPORT = 33,
            REQUIREMENT = 34,
            RING = 35,
            SUBMITTAL = 36,
            TASK = (int)Objects.TASK,
            Task = TASK,
            Template = 38,
            TRANSMITTAL = 39,
            Transmittal = TRANSMITTAL,
            // The address book owner UpdateSubmittal (CSubmittal.UpdateSubmittal) names: ManageAddressBook reads a login under Objects.USER.
            USER = (int)Objects.USER,
            VENDOR_MANAGEMENT = 41,
            VendorManagement = VENDOR_MANAGEMENT,
            VENDOR_PREQUALIFICATION = 42,
            VENDOR_REGISTRATION = 43,
            WBS = 44,
            WorkBreakdownStructure = 45,
            COP = (int)Objects.CertificateOfPayment,
            DPR_PRIME = (int)Objects.RFI,
            JMS = (int)Objects.JointMeasurementSheet,
            RiskRegister = (int)Objects.CRUM_RISK,
            Risks = (int)Objects.RISK,
            TENDER = (int)Objects.TENDER,
        }

        /// <summary>ObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum ObjectTypes
        {
            BOM = (int)Objects.BOM,
            CDO = 2,
            DASHBOARD_PROPERTY = 3,
            DOCUMENT = (int)Objects.DOCUMENT,
            Documents = 5,
            FILE = 6,
            File = FILE,
            GENEALOGY = 7,
            // GetObjectDPTable reads a project genealogy level's OBJECT (Objects.PROJECT, 490) as LANDING.
            LANDING = (int)Objects.PROJECT,
            Object = 9,
            OBJECT_TETHERED_PARTS = 10,
            PART = (int)Objects.PART,
            RADAR_TIMESHEET = 12,
            TASK = (int)Objects.TASK,
            UOM = 14,
            UTILITY_VIEW = 15,
        }

        /// <summary>OBJECTTYPES values as the callers name them; spellings of one name are aliases.</summary>
        public enum OBJECTTYPES
        {
            HIERARCHY_NODE = 1,
            PERSONAL_FOLDER = 2,
        }

        /// <summary>ObjectVaultType values as the callers name them; spellings of one name are aliases.</summary>
        public enum ObjectVaultType
        {
            Database = 1,
        }

        /// <summary>OnlyCreatorModAttach values as the callers name them; spellings of one name are aliases.</summary>
        public enum OnlyCreatorModAttach
        {
            YES = 1,
        }

        /// <summary>OPERATION values as the callers name them; spellings of one name are aliases.</summary>
        public enum OPERATION
        {
            INSERT = 1,
        }

        /// <summary>Operation values as the callers name them; spellings of one name are aliases.</summary>
        public enum Operation
        {
            ADD = 1,
            Add = ADD,
            AddInvoiceAttachment = 2,
            BOQQuantity = 3,
            CheckForGroupingDependency = 4,
            D = DELETE,
            DefaultProperty = 6,
            DELETE = 7,
            Delete = DELETE,
            EDIT = 17,
            Edit = EDIT,
            Folders = 9,
            GetBoqDetails = 10,
            GetBoqItemDependencies = 11,
            GetBoqItemDetails = 12,
            GetBoqItemLinkedAreaWiseQty = 13,
            GetBoqItemRateSplitup = 14,
            GetChildBoqDetails = 15,
            I = ADD,
            Insert = 8,
            KPICriteriaTrack = 18,
            KPIUpdated = 19,
            KTPPSnagUpdated = 20,
            LINK = 21,
            MEETING_AGENDA_DELETED = 22,
            MEETING_AGENDA_TIME_UPDATED = 23,
            MEETING_AGENDA_UPDATED = 24,
            MEETING_USER_TIME_UPDATED = 25,
            None = 0,
            ObservationCriteriaTrack = 26,
            ObservationUpdated = 27,
            Property = 28,
            QualityIssueCriteriaTrack = 29,
            QualityIssueUpdated = 30,
            Remove = 31,
            RFIUpdated = 32,
            SentMail = 33,
            SnagCriteriaTrack = 34,
            SnagUpdated = 35,
            SUBMIT = 36,
            TenderActionPending = 37,
            TenderPending = 38,
            TenderVendorInvitation = 39,
            U = EDIT,
            UNLINK = 41,
            Update = 42,
        }

        /// <summary>operation values as the callers name them; spellings of one name are aliases.</summary>
        public enum operation
        {
            CHECK_LOV_ADD = 0,
            CHECK_LOV_DELETE = 2,
            CHECK_LOV_UPDATE = 1,
        }

        /// <summary>OperationLogic groups the enums below.</summary>
        public static class OperationLogic
        {
            /// <summary>OperationTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum OperationTypes
            {
                // ManageBOQ reads the operation that ValidateManageBOQ reads as Operations.SYNCING / EDIT / UPLOAD (its lookups
                // by the BOQ line pair SYNCING with EDIT as ManageBOQ's pair DELETERECORD with MODIFY_RECORD).
                DELETERECORD = Operations.SYNCING,
                MODIFY_RECORD = Operations.EDIT,
                MODIFY_VENDOR_RECORD = 3,
                NEW_DELETE_RECORD = Operations.UPLOAD,
                NEW_VENDOR_RECORD = 5,
            }
        }

        /// <summary>OperationMethod values as the callers name them; spellings of one name are aliases.</summary>
        public enum OperationMethod
        {
        }

        /// <summary>OperationResult values as the callers name them; spellings of one name are aliases.</summary>
        public enum OperationResult
        {
            InProgress = 1,
        }

        /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
        public enum Operations
        {
            ACKNOWLEDGEMENT = 1,
            ADD = 2,
            Add = ADD,
            APPROVED = 3,
            BIDDETAILS = 5,
            BIDSPLITUPDETAILS = 6,
            BIDSPLITUPTYPE = 7,
            CHECKLIST_ITEM_COMPLETE = 8,
            CHECK_PARAM = 9,
            CompleteSubmittal = 10,
            CopyLast = 11,
            CREATE = 12,
            CreateSubmittal = 15,
            Curriculum = 16,
            DELETE = 17,
            Delete = DELETE,
            DELETE_CHECK = 18,
            DeleteVendorRegistration = 19,
            DOWNLOAD = 21,
            EDIT = 22,
            Edit = EDIT,
            EXCEPTION = 24,
            INSERT = 25,
            Insert = INSERT,
            MailNCRClosedNotification = 26,
            MailNCRCreateNotification = 27,
            MailNCRForwardForVerifyNotification = 28,
            MailNCRUpdateStatusNotification = 29,
            MailProcess = 30,
            mExOrderAssembly = 31,
            mExOrderComplaint = 32,
            mExTenderOrder = 33,
            mExTenderOrder_ExportUpload = 34,
            mExternalMailPush = 35,
            mExtMailPush_AuthenticateEmailId = 36,
            mFormEngine = 37,
            mGenealogy = 38,
            mGenealogy_Compliance = 39,
            mGenealogy_TestStatus = 40,
            mKPI = 41,
            MODIFY = 42,
            mOrder = 43,
            mOrder_ExportUpload = 44,
            mProcessEngine = 45,
            NEW = 1,
            New = NEW,
            RecallImages = 47,
            RecallProcess = 48,
            RegisterSubmittalFiles = 49,
            REGRET = 50,
            Reject = 51,
            RemoveSubmittal = 53,
            Route = 54,
            Save = 55,
            SCRATCHBID = 57,
            SEND = 58,
            SubmitSubmittal = 74,
            SYNCING = 75,
            TEMP = 76,
            Tender = 78,
            UPDATE = EDIT, // ManageTenderAttachments reads as UPDATE the update ValidateManageTenderAttachments reads as EDIT
            Update = UPDATE,
            UpdateSubmittal = 80,
            UpdateSubmittalFiles = 81,
            UPLOAD = 82,
            VendorPrequalification = 83,
            View = 84,
            WorkFlow = 85,
        }

        /// <summary>OperationsList values as the callers name them; spellings of one name are aliases.</summary>
        public enum OperationsList
        {
            APPROVE_TRQ = 1,
        }

        /// <summary>OperationStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum OperationStatus
        {
            eAPPROVED = Part.Status.Approved,
            eRELEASED = Part.Status.RELEASED,
        }

        /// <summary>OperationType values as the callers name them; spellings of one name are aliases.</summary>
        public enum OperationType
        {
            Add = 1,
            AutoSend = 2,
            Bypass = 3,
            Cancel = 4,
            CancelForModification = 5,
            Close = 6,
            Complete = 7,
            Create = 8,
            DELETE = 9,
            Delete = DELETE,
            Edit = 10,
            Execute = 11,
            Flush = 12,
            Forward = 13,
            Hold = 14,
            /// <summary>The add of a class link that ValidateManageCustomCharClassObjectLink checks as Masters.Operation.ADD.</summary>
            INSERT = Add,
            Issue = 16,
            IssueGroup = 17,
            MAIL = 18,
            NCR = 19,
            NCRGroup = 20,
            none = 0,
            OPTP_ADD = 21,
            OPTP_DELETE = 22,
            Order = 23,
            /// <summary>The create operation of a part, whose number and description ValidatePartProperties requires.</summary>
            PART = PartOperation.CREATE,
            PendingAck = 25,
            ReAssign = 26,
            Redirect = 27,
            REJECTED = 28,
            Remove = 29,
            RemoveRecommendation = 30,
            Resume = 31,
            Send = 32,
            Snag = 33,
            SnagGroup = 34,
            Submit = 35,
            UPDATE = 36,
            Update = UPDATE,
        }

        /// <summary>Operator values as the callers name them; spellings of one name are aliases.</summary>
        public enum Operator
        {
            ItemInFolder = 9,
            ItemInTeam = 10,
            ItemNotInFolder = 11,
            ItemNotInTeam = 12,
        }

        /// <summary>Operators values as the callers name them; spellings of one name are aliases.</summary>
        public enum Operators
        {
            // The origin type (ORIGIN.ORIGIN) whose users sign in by the system's own setting: CMaster.ValidateUpdateUser (ValidateUpdateUser) reads it as 3.
            AD = 3,
        }

        /// <summary>Order groups the enums below and the numbers callers read from it directly.</summary>
        public static class Order
        {
            public const int QUERY_GET_DATES_FOR_ORDER = 1;
            /// <summary>BlockActualProgressGreaterThanSubsequentRule values as the callers name them; spellings of one name are aliases.</summary>
            public enum BlockActualProgressGreaterThanSubsequentRule
            {
                BLOCK = 1,
            }
            /// <summary>MsgId values as the callers name them; spellings of one name are aliases.</summary>
            public enum MsgId
            {
                NEGOTIATED = 1,
                NOTAPPROVED = 2,
            }
            /// <summary>OrderStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum OrderStatus
            {
                Active = 1,
            }
            /// <summary>ValidateCustomProperyOnlyOnRuleClosure values as the callers name them; spellings of one name are aliases.</summary>
            public enum ValidateCustomProperyOnlyOnRuleClosure
            {
                // CWorkBreakdownStructure.ValidateUpdateTaskRule reads 0 as every row checked, .111/.113 read 1 as closure only.
                No = 0,
            }
        }

        /// <summary>ORDER_AREA_mapper values as the callers name them; spellings of one name are aliases.</summary>
        public enum ORDER_AREA_mapper
        {
            ORD_AREA_ID = 1,
            ORDER_ID = 2,
        }

        /// <summary>OrderAck_DurationType: whose actual time CheckTimeSpanforActvity leaves out of the total, as its callers
        /// pass it (0 a time log of CTimeSheet, 1 a resource actual of CProjects.ValidateManageResourceActualDuration, 2 a role/group actual of CProjects.ValidateManageRoleActualDuration).</summary>
        public enum OrderAck_DurationType
        {
            Order = 0,
            Resource = 1,
            Group = 2,
        }

        /// <summary>OrderBy values as the callers name them; spellings of one name are aliases.</summary>
        public enum OrderBy
        {
            ByKey = 1,
        }

        /// <summary>OrderDirection values as the callers name them; spellings of one name are aliases.</summary>
        public enum OrderDirection
        {
            OrderDown = 1,
        }

        /// <summary>OrderDocumentType values as the callers name them; spellings of one name are aliases.</summary>
        public enum OrderDocumentType
        {
            FILE = 1,
            ORDER = 2,
        }

        /// <summary>OrderMailAttachement values as the callers name them; spellings of one name are aliases.</summary>
        public enum OrderMailAttachement
        {
        }

        /// <summary>OrderMaster groups the enums below.</summary>
        public static class OrderMaster
        {
            /// <summary>PROPERTYTYPE values as the callers name them; spellings of one name are aliases.</summary>
            public enum PROPERTYTYPE
            {
                ORDER_ID = 1,
            }
        }

        /// <summary>OrderMessageCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum OrderMessageCodes
        {
            ORDER_ERROR = 1,
            ORDER_INPUT_MISSING = 2,
        }

        /// <summary>OrderMsgKey values as the callers name them; spellings of one name are aliases.</summary>
        public enum OrderMsgKey
        {
            InvalidOrder = 1,
        }

        /// <summary>Orders groups the enums below.</summary>
        public static class Orders
        {
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                INVALID_ID = 1,
            }
            /// <summary>OrderState values as the callers name them; spellings of one name are aliases.</summary>
            public enum OrderState
            {
                SchedFile = 1,
                SchedPO = 2,
                SchedSF = 3,
                SchedSIV = 4,
                SchedSQ = 5,
            }
        }

        /// <summary>OrderSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum OrderSQL
        {
            GetOrdrResource = 1,
        }

        /// <summary>OrderSQLCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum OrderSQLCodes
        {
            SP_ORDER_FILE_MATCHING_DTL_DELETE_1_P = 1,
            SP_ORDER_FILE_MATCHING_DTL_SELECT_1_P = 2,
            SP_ORDER_FILE_MATCHING_DTL_UPDATE_1_P = 3,
            SP_ORDER_FILE_MATCHING_HDR_DELETE_1_P = 4,
            SP_ORDER_FILE_MATCHING_HDR_DETAIL_DELETE_1_P = 5,
            SP_ORDER_FILE_MATCHING_HDR_UPDATE_1_P = 6,
        }

        /// <summary>OrderSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum OrderSQLs
        {
            S_LCS_ORDER_BY_LCS_ID_ORDER_ID = 1,
            S_REV_SERIES_BY_ORDER_ID = 2,
        }

        /// <summary>OrderStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum OrderStatus
        {
            CLOSED = 1,
        }

        /// <summary>OrderStatuses values as the callers name them; spellings of one name are aliases.</summary>
        public enum OrderStatuses
        {
            Cancelled = 1,
            InProgress = 2,
        }

        /// <summary>OrderStatusType values as the callers name them; spellings of one name are aliases.</summary>
        public enum OrderStatusType
        {
            Completed = 1,
        }

        /// <summary>OrderUtilitiesMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum OrderUtilitiesMessage
        {
            E011 = 1,
        }

        /// <summary>ordStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum ordStatus
        {
            Closed = 1,
        }

        /// <summary>Organization groups the enums below.</summary>
        public static class Organization
        {
            /// <summary>Fields values as the callers name them; spellings of one name are aliases.</summary>
            public enum Fields
            {
                PLANT = 1,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                CountBusinessRuleActioneesByOperationID = 1,
            }
        }

        /// <summary>Origin groups the enums below and the numbers callers read from it directly.</summary>
        public static class Origin
        {
            public const int SYSTEM_IDENTIFIER = 1;
            public const int VENDOR = 1;
            /// <summary>ShareType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ShareType
            {
                BPO = 1,
            }
        }

        /// <summary>ORIGIN_mapper values as the callers name them; spellings of one name are aliases.</summary>
        public enum ORIGIN_mapper
        {
            ORIGIN_ID = 1,
        }

        /// <summary>OriginalTaskFilter values as the callers name them; spellings of one name are aliases.</summary>
        public enum OriginalTaskFilter
        {
            All = 1,
            OnlyOriginal = 2,
        }

        /// <summary>OriginAndUserType values as the callers name them; spellings of one name are aliases.</summary>
        public enum OriginAndUserType
        {
            Vendor = 1,
        }

        /// <summary>OriginType values as the callers name them; spellings of one name are aliases.</summary>
        public enum OriginType
        {
            DOC_INFO = 1,
            Organisation = 2,
            VENDOR = 3,
        }

        /// <summary>OTP values as the callers name them; spellings of one name are aliases.</summary>
        public enum OTP
        {
            BID_EVALUATION = 1,
        }

        /// <summary>OTPAuthenticationObjectType values as the callers name them; spellings of one name are aliases.</summary>
        public enum OTPAuthenticationObjectType
        {
            VENDOR_REGISTRATION = (int)Objects.VENDOR_REGISTRATION,
        }

        /// <summary>OtpAuthenticationType values as the callers name them; spellings of one name are aliases.</summary>
        public enum OtpAuthenticationType
        {
            phoneNumber = 1,
        }

        /// <summary>OTPSource values as the callers name them; spellings of one name are aliases.</summary>
        public enum OTPSource
        {
            // The MULTI_FACTOR_AUTH_OTP_SOURCE values CMaster.ValidateUpdateUser reads: 0 e-mail, 2 mobile (SMS).
            EMAIL = 0,
            MAIL = EMAIL,
            SMS = 2,
        }

        /// <summary>Output values as the callers name them; spellings of one name are aliases.</summary>
        public enum Output
        {
        }

        /// <summary>OutputType values as the callers name them; spellings of one name are aliases.</summary>
        public enum OutputType
        {
        }

        /// <summary>OWM groups the enums below.</summary>
        public static class OWM
        {
            /// <summary>RouteItemObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RouteItemObjectType
            {
                Image = 1,
            }
            /// <summary>SubModule values as the callers name them; spellings of one name are aliases.</summary>
            public enum SubModule
            {
                RoutedItems_UpdateDocument = 1,
            }
        }
    }
}
