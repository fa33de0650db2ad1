using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Project groups the enums below and the numbers callers read from it directly.</summary>
        public static class Project
        {
            /// <summary>Exception messages of the project pieces (client maintenance).</summary>
            public enum Exceptions
            {
                BLOGIC_LAYER_VALIDATION_ERROR = 20243,
            }
            public const string DOC_INFO = "DOC_INFO";
            public const int GET_PROJECT = 2;
            public const string ORDER_ID = "ORDER_ID";
            public const string PACKAGE_HDR = "PACKAGE_HDR";
            public const string PACKAGE_ID = "PACKAGE_ID";
            public const string SUBMITTAL_MST = "SUBMITTAL_MST";
            public const string TRANSMITTAL_MST = "TRANSMITTAL_MST";
            /// <summary>AreaReleased values as the callers name them; spellings of one name are aliases.</summary>
            public enum AreaReleased
            {
                NO = 0,
                YES = 1,
            }
            /// <summary>CMsg values as the callers name them; spellings of one name are aliases.</summary>
            public enum CMsg
            {
                NO_RECORDS_FOR_ORDER = 1,
            }
            /// <summary>CSQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum CSQL
            {
                ORDER_GET_STARTENDDATE = 30144,
            }
            /// <summary>DataFields values as the callers name them; spellings of one name are aliases.</summary>
            public enum DataFields
            {
                OBJECT_ID = 1,
                OBJECT_TYPE = 2,
                OPERATION_ID = 3,
                SUB_OPERATION_ID = 4,
            }
            /// <summary>The day of the week a weekly timesheet lock falls on (LOCKING_INTERVAL_VALUE), numbered as the calendars number
            /// them (Calendar.Weekdays).</summary>
            public enum DaysOfWeek
            {
                Sunday = (int)CEnumerator.Calendar.Weekdays.SUNDAY,
                Monday = (int)CEnumerator.Calendar.Weekdays.MONDAY,
                Tuesday = (int)CEnumerator.Calendar.Weekdays.TUESDAY,
                Wednesday = (int)CEnumerator.Calendar.Weekdays.WEDNESDAY,
                Thursday = (int)CEnumerator.Calendar.Weekdays.THURSDAY,
                Friday = (int)CEnumerator.Calendar.Weekdays.FRIDAY,
                Saturday = (int)CEnumerator.Calendar.Weekdays.SATURDAY,
            }
            /// <summary>Distribution values as the callers name them; spellings of one name are aliases.</summary>
            public enum Distribution
            {
                // BetaDistributeTask hands it to ValidateBetaDistribution, which reads 0 as the plan and 1 as the forecast.
                Forecast = 1,
                Plan = 0,
            }
            /// <summary>DistRule values as the callers name them; spellings of one name are aliases. The values are the DISTRIBUTION of a booking as BetaDistributeResDetails spreads it: 0 the planned hours, 1 the forecast hours.</summary>
            public enum DistRule
            {
                BudgetedHours = 0,
                Forecast = 1,
            }
            /// <summary>Group values as the callers name them; spellings of one name are aliases.</summary>
            public enum Group
            {
                COMPANY = 1,
            }
            /// <summary>Identifiers values as the callers name them (GetNextId reads one counter per value); spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                ACTUAL_RESOURCE_WBS_TASK = 52,
                AREAID = Areas,
                Areas = 2,
                BlockReserve = 3,
                BookingCodeOrigins = 4,
                BookingCodes = 5,
                CustomRules = 6,
                DOCUMENT_ORDER_BLOCK_RESERVE_ID = BlockReserve,
                EXCEPTION_ID = TimelogLockExceptions,
                FILE_MATCHING = FileMatchings,
                FileMatchings = 10,
                Groups = 11,
                Items = 12,
                Lifecycle = 13,
                LineItems = 14,
                m_OrderID = OrderDefinitions,
                OperationLog = 16,
                OPERATION_LOG_ID = OperationLog,
                OrderDefinitions = 18,
                ORDER_FILE_PATH_ID = OrderFilePaths,
                OrderFilePaths = 20,
                ORDER_GENO_ID = StandingOrders,
                ORDER_GROUP_BOOKING_DISTRIBUTION_ID = ResourceDistributions,
                ORDER_GROUP_ID = OrderGroups,
                OrderGroups = 24,
                OrderIPAddresses = 25,
                OrderIPAddressID = OrderIPAddresses,
                ORDER_LINE_ITEMS = LineItems,
                ORDER_OPERATION_LOG_ID = OperationLog,
                ORDER_RESOURCE_ACTUAL = ResourceActuals,
                OrderResourceBooking = ResourceBookings,
                ORDER_SPECIALISATION_ID = OrderSpecialisations,
                OrderSpecialisations = 32,
                ORDER_TIMELOG_BOOKINGCODE = BookingCodes,
                ORDER_TRANS_TYPE_MAIL_TMPL_ID = TransMailTemplates,
                OrderTypeId = Items,
                ORD_LCS_ID = Lifecycle,
                ORD_SYS_ID = Systems,
                OverlayCustomRule = CustomRules,
                OverlayRule = Rules,
                PROJECT_RULE_ID = Rules,
                ResourceActuals = 41,
                ResourceBookings = 42,
                ResourceDistributions = 43,
                Rules = 44,
                RuleSetID = RuleSetsSets,
                RuleSetsSets = 46,
                StandingOrders = 47,
                Systems = 48,
                TIMELOG_BOOKINGCODEDISCIPLINELINK = BookingCodeOrigins,
                TimelogLockExceptions = 50,
                TransMailTemplates = 51,
                ORDER_GROUP_ACTUAL_ID = Groups,
            }
            /// <summary>InformationCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum InformationCodes
            {
                Booking_Code_Already_exists_in_system = 1,
                Booking_Code_Not_allow_Duplicates = 2,
                Booking_Code_Status_Not_valid = 3,
                Booking_code_validation = 4,
                Generic_Record_Missing = 5,
                Unhandled = 6,
            }
            /// <summary>LifeCycle_ObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum LifeCycle_ObjectTypes
            {
                Project = 1,
            }
            /// <summary>
            /// How a project's timesheets are locked (LOCKING_INTERVAL_TYPE): on a date of each month, on a day of each week, or at the
            /// end of each month (no value), as the project log names them; CreateProject, UpdateProject and the log spell each one
            /// differently (Monthly/Month, Weekly/Week, Monthly_Last_Day/Day/EachEndMonth).
            /// </summary>
            public enum LockingIntervelType
            {
                Monthly = 1,
                Month = Monthly,
                Weekly = 2,
                Week = Weekly,
                EachEndMonth = 3,
                Monthly_Last_Day = EachEndMonth,
                Day = EachEndMonth,
            }
            /// <summary>Mail values as the callers name them; spellings of one name are aliases.</summary>
            public enum Mail
            {
                p_iOBJECT_CREATION = 1,
                p_iSUBOBJECT_CREATION_NOTIFICATION = 2,
            }
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                COMPILATION_REQUEST = 1,
                HR_FORM_BATCH_APPROVAL = 2,
                HR_FORM_BATCH_REJECTION = 3,
                HR_FORM_BATCH_RESUBMISSION = 4,
            }
            /// <summary>MessageList values as the callers name them (PROJ messages beside the module's own 1, 2 and 245 that CProjects.RemoveProject reads); spellings of one name are aliases.</summary>
            public enum MessageList
            {
                EnquiryAssociatedWithDocument = 246,
                EnquiryLimsLinkExists = 247,
                OrderAssociatedWithDocument = 248,
                OrderLimsLinkExists = 249,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                ENQUIRY = 1,
                PROJECT = 2,
            }
            /// <summary>Objects values as the callers name them; spellings of one name are aliases.</summary>
            public enum Objects
            {
                ProjectsOrderType = 1,
                ProjectsOrderTypeProps = 2,
            }
            /// <summary>ObjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectType
            {
                MasterDocument = 1,
                MediaNonDocument = 2,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                ApprovalStatusCodes = 1,
                Areas = 2,
                BoardsManagement = 3,
                Completed = 4,
                CREATE_NCR_QA_GROUP = 5,
                CREATE_NCR_QHSE_GROUP = 6,
                DEFECT_MGMT_ISSUE_GROUP_CREATED = 7,
                FileMatchingOption = 8,
                Genealogy = 9,
                GenealogyAgeingDays = 10,
                GeneralInformationUpdate = 11,
                IndexCard = 12,
                IndexCardCorrespondences = 13,
                IndexCardNormalDocs = 14,
                InternalStatusCode = 15,
                LCSDistribution = 16,
                LCSManagement = 17,
                LinkOrderTemplate = 18,
                ManageDeliveryResource = 19,
                ManageDocLinkTypes = 20,
                m_ProjectFolderCreate = 21,
                NONCONFORMANCE_QUALITY_GROUP_REMOVE = 22,
                NONCONFORMANCE_SAFETY_GROUP_REMOVE = 23,
                OrderNumberingTemplate = 24,
                OrderReferences = 25,
                OrderResources = 26,
                OrderTypeManagement = 27,
                OrderViewResources = 28,
                OrderWorkflowRefreshed = 29,
                PROJECT_ORDER_SPECIALISATION_MANAGEMENT = 30,
                PROJECT_RELEASE = 31,
                RELEASE_BY_PROJECTS = 32,
                REMOVE_ISSUE_GROUP = 33,
                RemoveProject = 34,
                REMOVE_SNAG_GROUP = 35,
                REOPEN_PROJECT = 36,
                Role_Cost = 37,
                RuleMangement = 38,
                ServerConfiguration = 39,
                SNAG_GROUP = 40,
                SnagGroupEdited = 41,
                Systems = 42,
                TT9Management = 43,
                UnlinkOrderTemplate = 44,
                UPDATE_ISSUE_GROUP = 45,
                UpdateNCRQuality = 46,
                UpdateNCRSafety = 47,
            }
            /// <summary>OrderStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum OrderStatus
            {
                Cancelled = 1,
                Closed = Cancelled, // the ORDER_STATUS 1 CompleteProject writes, which the first commit's closed-project checks (CProjects.ManageDocLinkTypes/.ValidateBulkImportArea/.ValidateManageGroupWiseTransmittalTypeForProject, messages 379/380) compare; 2 is a released project
            }
            /// <summary>OrderType values as the callers name them; spellings of one name are aliases.</summary>
            public enum OrderType
            {
                Completed = 1,
            }
            /// <summary>ProgressCalculatedOn values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProgressCalculatedOn
            {
                CurrentAvlType = 1,
            }
            /// <summary>ProjectCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProjectCodes
            {
                GetProjectInfo = 30145,
            }
            /// <summary>ProjectControlSetting groups the enums below.</summary>
            public static class ProjectControlSetting
            {
                /// <summary>IndexConfigIDs values as the callers name them; spellings of one name are aliases.</summary>
                public enum IndexConfigIDs
                {
                    GENEALOGY_TO_DISTRIBUTION_LIST = 1,
                }
                /// <summary>ObjectType values as the callers name them; spellings of one name are aliases.</summary>
                public enum ObjectType
                {
                    GENEALOGY = 1,
                }
                /// <summary>OperationID values as the callers name them; spellings of one name are aliases.</summary>
                public enum OperationID
                {
                    MERGE_DELETE = 1,
                }
            }
            /// <summary>ProjectEnquiry values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProjectEnquiry
            {
                Enquiry = 1,
                g_NCS_ENQUIRY = Enquiry,
                g_NCS_PROJECT = Project,
                Project = 0,
            }
            /// <summary>ProjectProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProjectProperties
            {
                Activity = 1,
                ADDITIONAL_FIELDS = 2,
                Additional_Settings = 3,
                AgeingDays = 4,
                ApplicationCodes = 5,
                ApprovalCode = AprReqCode,
                Approval_Code = ApplicationCodes,
                APP_STATUS_CODE = ApplicationCodes,
                AprReqCode = 8,
                Areas = 9,
                AREA_SETTINGS = Areas,
                Boards = 11,
                BoardsSettings = Boards,
                CopyDetails = 13,
                CORRESPONDENCE = 14,
                Correspondence = CORRESPONDENCE,
                CustomProperties = 15,
                Custom_Properties = CustomProperties,
                DocAndLinkTypes = 16,
                DocNum = 17,
                DOC_NUM_TEMPLATE = DocNum,
                DOC_TEMPLATE = TransmittalLetters,
                DOCUMENT = Documents,
                DocumentNumberTemplateList = DocNum,
                Documents = 22,
                DocumentTemplatesSettings = TransmittalLetters,
                Extended_Resources = 24,
                FileMatching = 25,
                FileMatchingOptionSettings = FileMatching,
                FILE_OPTION = FileMatching,
                GENEALOGY = 28,
                Genealogy = GENEALOGY,
                GenealogyDetlSettings = Genealogy,
                GeneralSettings = OrderDetails,
                GENO_AGEING_DAYS = AgeingDays,
                Geno_Ageing_Days = GENO_AGEING_DAYS,
                IncludeBookingCode = 32,
                IncludeRoleCosts = 33,
                InitialLetters = 34,
                Internal_Status_Code = StatusCodes,
                IP_Addresses = OrderIpAddressCheck,
                LCS = 37,
                Lcs = LCS,
                LcsDistListUser = 38,
                LCS_DIST_OPTION = LcsDistListUser,
                LCSDistOptionSettings = TransTypeLcs,
                LifecycleSettings = Lcs,
                LINE_ITEM = InitialLetters,
                MeetingTemplate = 43,
                MeetingTemplateList = MeetingTemplate,
                Members = 45,
                MOM_BOARD = Boards,
                Options = ProjectSettings,
                ORDER = OrderDetails,
                OrderComment = 49,
                OrderDetails = 50,
                ORDER_DOC_LINK_TYPE = DocAndLinkTypes,
                OrderIpAddressCheck = 52,
                OrderLifecycleDistSettings = LcsDistListUser,
                ORDER_REF = Reference,
                ORDER_RESOURCES = Members,
                OrderResources = ORDER_RESOURCES,
                ORDER_TYPE = TypeDetails,
                ORDER_VIEW = ViewResources,
                OrderWBS = 58,
                O_RESOURCE = Members,
                ProjectSettings = 60,
                Reference = 61,
                REPLICATION_SERVERS = 62,
                ResponseLetters = 63,
                RULE = Rules,
                RuleAccess = 65,
                Rules = 66,
                StatusCodes = 67,
                SUBMITTAL_STATUS = StatusCodes,
                SYSTEM_AREA = Areas,
                SystemList = SystemTypes,
                SYSTEMS = SystemTypes,
                SystemTypes = 72,
                TenderIntDistList = 73,
                TIMESHEET = 74,
                TIMESHEET_ACTIVITY = Activity,
                TIMESHEET_COST_ROLE_COST = IncludeRoleCosts,
                TimeSheetLockExceptions = 77,
                Transmittal = ResponseLetters,
                TransmittalLetters = 79,
                TRANSMITTAL_PARTY = ResponseLetters,
                TransmittalTypeSettings = TransTypeDistUser,
                TransTypeDistUser = 82,
                TransTypeExchangeOrigin = 83,
                TransTypeLcs = 84,
                TypeDetails = 85,
                TypeList = TypeDetails,
                UpdateESAPRateRole = IncludeRoleCosts,
                VIEW_CURRENT_USER_PROJ_RES = ViewResources,
                ViewResources = 89,
            }
            /// <summary>ProjectQueries values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProjectQueries
            {
                GetRecord = 1,
            }
            /// <summary>ProjectSP values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProjectSP
            {
                ORDER_STATUS = 1,
                PROJECT_ENQUIRY = 2,
            }
            /// <summary>ProjectSQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProjectSQL
            {
                GetProjectFromProjectID = 1,
            }
            /// <summary>ProjectStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProjectStatus
            {
                Completed = 1,
            }
            /// <summary>ProjectType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProjectType
            {
                PROJECT = 1,
            }
            /// <summary>ResourceLevel values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResourceLevel
            {
                PKG = 1,
            }
            /// <summary>ResourceLoadingProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum ResourceLoadingProperties
            {
                Details = 1,
                Distribute = 2,
                DistributionRows = 3,
                Header = 4,
                None = 0,
                ResourceLoadingDetails = 5,
            }
            /// <summary>ReviseStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum ReviseStatus
            {
                g_NCS_PROJECT_REVISED = 1,
            }
            /// <summary>RuleAttributeDataType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RuleAttributeDataType
            {
                Date = 1,
            }
            /// <summary>RuleConstraintCriteriaRefDateType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RuleConstraintCriteriaRefDateType
            {
                Current = 1,
                Original = 2,
            }
            /// <summary>RuleConstraintCriteriaRefType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RuleConstraintCriteriaRefType
            {
                Calendar = 1,
                Project = 2,
            }
            /// <summary>RuleCriteriaRefDateType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RuleCriteriaRefDateType
            {
                Current = 1,
                Forecast = 2,
                Original = 3,
                Planned = 4,
            }
            /// <summary>RuleCriteriaRefType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RuleCriteriaRefType
            {
                Calendar = 1,
                Date = 2,
                Project = 3,
                WorkingParameter = 4,
            }
            /// <summary>RuleSetCriteriaDetailsSP values as the callers name them; spellings of one name are aliases.</summary>
            public enum RuleSetCriteriaDetailsSP
            {
                REF_ID = 1,
                RULE_ID = 2,
            }
            /// <summary>RuleSetCriteriaSP values as the callers name them; spellings of one name are aliases.</summary>
            public enum RuleSetCriteriaSP
            {
                SL_NO = 1,
            }
            /// <summary>RulesetSP values as the callers name them; spellings of one name are aliases.</summary>
            public enum RulesetSP
            {
                CALENDAR_ID = 1,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                Add = 1,
                AddAndUpdateOptionalTenderAttachmentTenderProject = 2,
                AddAndUpdateTenderPostClosingAttachmentOpenTenderProject = 3,
                ADD_INTO_DATABASE = 4,
                AddProject = Create,
                ADD_TENDER = 6,
                ADMIN_ONLY = 7,
                ApplicationPage = 8,
                Budget = 9,
                CAN_BE_RFI_COORDINATOR = 10,
                CAN_VIEW_BIDDING = 11,
                CASRN = 12,
                CertificateOfPayment = 13,
                CreateCertificateOfPayment = CertificateOfPayment,
                ChpAll = Edit,
                CONSULTANT_ADMIN = 15,
                Create = 16,
                CREATE_PROJECT_TEMPLATE = 17,
                DASHBOARD_LOA = 18,
                DASHBOARD_MODIFYLOA = 19,
                DASHBOARD_MODIFYPO = 20,
                DASHBOARD_PO = 21,
                Delete = 22,
                DELETEGENEALOGY = 23,
                EDIT = 24,
                Edit = EDIT,
                EDIT_TRANSMITTAL = Edit,
                eManagerLevel = 26,
                // CreateRFI's check of the RFI's coordinator on the project: the coordinator sees the project (EditRFI's same check names it ViewDocument).
                ExternalUsers = View,
                GENEALOGY_ADD = 28,
                g_NCS_PROJECT_REOPEN = Approve,
                GN_PROJ_MAIN_ADD_REV = 30,
                isJMSCreate = 31,
                JMSLevel1 = 32,
                JMSLevel2 = 33,
                JMSLevel3 = 34,
                JMSLevel4 = 35,
                JMSLevel5 = 36,
                JMSLevel6 = 37,
                JOB_EDIT = 38,
                KANBAN_LIST_DELETE = 39,
                KANBAN_LIST_EDIT = 40,
                KANBAN_LIST_STATION_ADD = 41,
                KANBAN_LIST_STATION_DELETE = 42,
                KANBAN_LIST_STATION_NEXT_MODIFY = 43,
                KANBAN_MASTER_ADD = 44,
                KANBAN_MASTER_EDIT = 45,
                ManageCostTender = 46,
                ManageEform = 47,
                Management_Team = 48,
                Management_Team_Necessary = 49,
                Management_Team_Necessary_Work = 50,
                Management_Team_Work = 51,
                MANAGE_PROJECT_SECURITY = 52,
                MANAGE_PROJECT_SETTINGS = 53,
                // The right ManageResDistributionDetails checks to write the spread of a booking: managing the resource booking.
                MANAGE_RESOURCE_ACTUAL_DURATION = TimeBooking,
                ManageTechTender = 55,
                MLP = 56,
                MODIFY_TENDER_MANAGEMENT_TEAM = 57,
                // The right ValidateManageRuleCriteria checks to set the date criteria of a project's rule set: editing the project.
                MY_PROJECT_DETAILS = EDIT,
                nCreateBOQ = 59,
                ManageBOQ = nCreateBOQ,
                None = 0,
                ObsoleteTender = 60,
                // ValidatePublishTender's rights, "security to publish this tender" (a tender, an approval): the PublishTender right.
                ORDER_POST_APPROVALS_TO_PARTICIPANTS = PUBLISHTENDER,
                ORDER_POST_TENDERS_TO_VENDORS = PUBLISHTENDER,
                OverwriteSchedule = 63,
                PART_EDIT = 64,
                PART_STATION_EDIT = 65,
                PART_STATION_RESOURCE_ADD = 66,
                ProjectCompletion = Approve,
                // The right ValidateUpdateTenderProperties checks to update the project details tab of a project's tender: editing the project.
                ProjectDetailsTab = EDIT,
                PROJECT_MANAGER_AND_ADMIN = 69,
                PROJECT_MODIFY = Edit,
                ProjectTenderManagement = 71,
                PROJ_GENO_SETTING = 72,
                PUBLISHTENDER = 73,
                PurchaseTenderLocked = 74,
                PurchaseTenderUpdateStatus = 75,
                // GetJMSList's read right on the project: its View right.
                READ = View,
                Related = 77,
                RELEASE_BY_PROJECTS = Approve,
                // The right ValidateBetaDistributeResDetails checks to spread the hours of a booking: managing the resource booking.
                ResourceLoading = TimeBooking,
                Results = 80,
                RevTenderSubmit = 81,
                RFI = 82,
                RFILevel1 = 83,
                RFILevel2 = 84,
                RFILevel3 = 85,
                RFILevel4 = 86,
                RFILevel5 = 87,
                RFILevel6 = 88,
                // The RFI levels CheckRequestForInformationObjectSecurity asks for, named as the project rights store them.
                CreateRequestForInformation = RFILevel1,
                EditRequestForInformation = RFILevel2,
                DeleteRequestForInformation = RFILevel3,
                SendRequestForInformation = RFILevel4,
                ManageRequestForInformation = RFILevel5,
                // The right ValidateCopyPasteProjectRule checks to copy a rule set within a project: editing the project.
                SaveChanges = EDIT,
                SendMail = 90,
                SetMilestone = 91,
                Setting = 92,
                State = 93,
                SummaryReport = 94,
                TENDERER = 95,
                TENDERING_ACCEPT_TENDERER = 96,
                TENDERING_CANCEL_TENDER = 97,
                TENDERING_INITIATE_TENDER = 98,
                TENDERING_PROCEED_QUALIFICATION = 99,
                TENDERING_REOPEN_CLOSED_TENDER = 100,
                TENDERING_ROLLBACK_STATUS = 101,
                TenderLocked = 102,
                TenderPreMeetingCreator = 103,
                TenderRFTCreator = 104,
                TenderSubmit = 105,
                TenderUpdateStatus = 106,
                TimeBooking = 107,
                // The right ValidateManageResourceLoading checks as TimeBooking: booking roles and resources on the project.
                ManageResourceBooking = TimeBooking,
                Update = Edit,
                UPDATE1 = Edit,
                UPDATE_EXISTING_CONTRACT_SITEVISIT = 110,
                UPDATE_EXISTING_CONTRACT_TENDER = 111,
                UpdateOptionalTenderAttachmentUploadOnDateClosingBidOpenedTenderProject = 112,
                UpdateProgress = 113,
                UPDATE_PROPOSED_CONTRACT_SITEVISIT = 114,
                UPDATE_PROPOSED_CONTRACT_TENDER = 115,
                UpdateTenderPostClosingAttachmentOnDateClosingBidOpenedTenderProject = 116,
                View = 117,
                // EditRFI's check of the RFI's new coordinator on the project: that he sees the project.
                ViewDocument = View,
                ViewOrder = 119,
                ViewProject = View,
                ViewRFI = 121,
                WORKFLOW_EDIT = 122,
                WORKFLOW_STATION_EDIT = 123,
                WO_SEC_View = 124,
                Write = Delete,
                WriteAccess = Edit,
                eEdit = EDIT,
                All = 127,
                CertificateOfPaymentApprove = 128,
                ApproveCertificateOfPayment = CertificateOfPaymentApprove,
                CertificateOfPaymentView = 129,
                ViewCertificateOfPayment = CertificateOfPaymentView,
                CertificateOfPaymentWrite = 130,
                EditCertificateOfPayment = CertificateOfPaymentWrite,
                CertificateOfPaymentComment = 131,
                CertificateOfPaymentEdit = 132,
                CertificateOfPaymentSign = 133,
                CertificateOfPaymentRevision = 134,
                Approve = 135,
                // The project rights to submit and to certify a certificate of payment (CAN_SUBMIT_COP, CAN_CERTIFY_COP).
                SubmitCertificateOfPayment = 136,
                CertifyCertificateOfPayment = 137,
                // The project right to remove a certificate of payment (CAN_DELETE_COP), which RemoveCOP asks as ManageCertificateOfPayment.
                DeleteCertificateOfPayment = 138,
                // The sheet rights CheckJointMeasurementSheetObjectSecurity asks (JMSLevel1-5) are the project's JMS rights on its node
                // (CAN_ADD_JMS, CAN_EDIT_JMS, CAN_DELETE_JMS, CAN_SUBMIT_JMS, CAN_APPROVE_JMS); reading a sheet is CAN_VIEW_JMS.
                CreateJointMeasurementSheet = JMSLevel1,
                EditJointMeasurementSheet = JMSLevel2,
                DeleteJointMeasurementSheet = JMSLevel3,
                SubmitJointMeasurementSheet = JMSLevel4,
                ApproveJointMeasurementSheet = JMSLevel5,
                ViewJointMeasurementSheet = 139,
            }
            /// <summary>SecurityRight values as the callers name them; spellings of one name are aliases.</summary>
            public enum SecurityRight
            {
                Update = 1,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                GetDMSQueryBasedOnProjSecurity = 1,
                GetDMSQueryBasedOnProjSecurityWithDependents = 2,
            }
            /// <summary>SQLBank values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLBank
            {
                DeleteMandatorySummaryLink = 1,
                DeleteProjectBOM = 2,
                GetOrderAfterDispatch = 3,
                GetOrderBeforeDispatch = 4,
                GetProject = 5,
                GetProjectAcceptance = 6,
                GetProjectAdditionalServices = 7,
                GetProjectAddress = 8,
                GetProjectAmbitProject = 9,
                GetProjectAssignedTasks = 10,
                GetProjectBOM = 11,
                GetProjectBWSRunRecipes = 12,
                GetProjectBWSRuns = 13,
                GetProjectCan = 14,
                GetProjectCancellationDetails = 15,
                GetProjectContinuation = 16,
                GetProjectCustomDocumentForm = 17,
                GetProjectEquipment = 18,
                GetProjectFinalDocuments = 19,
                GetProjectFollowingJobs = 20,
                GetProjectIngredients = 21,
                GetProjectInvoices = 22,
                GetProjectLabForms = 23,
                GetProjectManufacturingLocations = 24,
                GetProjectMaterial = 25,
                GetProjectOrderFees = 26,
                GetProjectPathMapping = 27,
                GetProjectPayment = 28,
                GetProjectPlanning = 29,
                GetProjectPostPrintMandatory = 30,
                GetProjectPrePrintMandatory = 31,
                GetProjectRecipientGroups = 32,
                GetProjectRecipientNotifyEmailsByOrder = 33,
                GetProjectRecipients = 34,
                GetProjectRemarks = 35,
                GetProjectSamples = 36,
                GetProjectSchedule = 37,
                GetProjectSnapshot = 38,
                GetProjectTaskAssignee = 39,
                GetProjectTasks = 40,
                GetProjectTestData = 41,
                GetProjectThirdPartyMapping = 42,
                GetProjectTransportationCost = 43,
                GetProjectWeb = 44,
                GetTaskReferTo = 45,
                GetTempProject = 46,
                GetTransferDetails = 47,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                CheckTimelogLockExceptionStatusByExceptionId = 1,
                DELETE_RESOURCE_ACTUAL_DURATION = 13,
                DeleteTimelogLockExceptionsByExceptionId = 2,
                GetOrderDetails = 3,
                SELECT_BOOKINGID_BUDGETEDCOST_EXCLUDE_BUDGETEDCOST_BY_SEARCH = 14,
                SELECT_BOOKINGID_BUDGETEDCOST_EXCLUDE_GROUP_BUDGETEDCOST = 15,
                SELECT_GROUP_WISE_WBSBUDGET_SUM = 16,
                Select_ORDER_TIMELOG_BOOKINGCODE = 4,
                Select_ORDER_TIMELOG_BOOKINGCODE_Update = 30146,
                SELECT_RESOURCE_WISE_WBSBUDGET_SUM = 17,
                SELECT_TIME_BOOKING_DETAILS = 18,
                SELECT_WBS_TASK_RESOURCE_ACTUAL_ALPHABETIC = 19,
                SELECT_WBS_TASK_RESOURCE_ACTUAL_DETAILS = 20,
                SELECT_WBS_TASK_RESOURCE_ACTUAL_LIST = 21,
                SELECT_WBS_TASK_RESOURCE_ACTUAL_NUMERIC = 22,
                Update_ORDER_TIMELOG_BOOKINGCODE = 6,
                Update_ORDER_TIMESHEET_BOOKINGCODE = 7,
                Update_ORDER_TIMESHEET_BOOKINGCODE_ADDL_WORK_DETAILS = 8,
                Update_ORDER_TIMESHEET_BOOKINGCODE_DETAIL = 9,
                Update_ORDER_TIMESHEET_BOOKINGCODE_MAP = 10,
                UPDATE_RESOURCE_ACTUAL_DURATION = 23,
                UpdateTimelogLockExceptionsDetails = 11,
                validchargeable = 12,
            }
            /// <summary>StageStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum StageStatus
            {
                COMPLETED = 1,
                NEW = 2,
                REJECTED = 3,
            }
            /// <summary>TimeBookingLevel values as the callers name them; spellings of one name are aliases.</summary>
            public enum TimeBookingLevel
            {
                // TIME_BOOKING_LEVEL 0 books time at project (order) level, 1 at task level (CTimeSheet.ValidateBasedOnBooking; a task's
                // BOOK_RESOURCE needs 1, CWorkBreakdownStructure.ValidateCreateTask), so a project at 0 takes no task bookings (.89).
                EOProject = 0,
                // 2 books at both levels: a task's bookings are then checked against the project's (CWorkBreakdownStructure.ManageResourceActualDuration).
                Order = 2,
                Employee = 3,
            }
            /// <summary>TimeBookingMode values as the callers name them; spellings of one name are aliases.</summary>
            public enum TimeBookingMode
            {
                Anonymous = 1,
                // TIME_BOOKING_MODE as CWorkBreakdownStructure.ManageResourceLoading reads it: 0 books roles (groups), 1 resources.
                By_Group = 0,
                By_Resource = 1,
                Date = 4,
                Group = By_Group,
                GroupResource = 6,
                IndividualResource = 7,
                Managed = 8,
                // TIME_BOOKING_MODE as ValidateManageResourceLoading (CWorkBreakdownStructure.ValidateManageResourceLoading) reads it: Manhour books roles, Mandays resources.
                Mandays = By_Resource,
                Manhour = By_Group,
                Resource = By_Resource,
                Role = By_Group,
                Specific = 13,
                Timelog = 14,
                User = 15,
                SUMMARY = 16,
                ResourceWise = Resource,
                GroupWise = Group,
                AllowInBookingClock = 17,
                OnlyAllowInBookingClock = 18,
            }
            /// <summary>TimelogLockExceptionsStatus values as the callers name them; spellings of one name are aliases.</summary>
            public enum TimelogLockExceptionsStatus
            {
                Active = 1,
                InActive = 2,
            }
            /// <summary>Parts of CProjects.GetResourceBookingComparison's answer: the order's booking, the resources' booking, or both.</summary>
            public enum ResourceBookingComparison
            {
                All = 0,
                Order = 1,
                Resource = 2,
            }
        }
    }
}
