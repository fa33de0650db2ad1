namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>ProjectConfigurationFields: the names the callers read (CProjects.UpdateProject.cs).</summary>
        public enum ProjectConfigurationFields
        {
            ALLOW_ONLY_ORDER_RES_AS_RECP_ON_DOC_SHARING = 1,
            ALLOW_REASSIGN_TO_BE_RECTIFIED_ISSUE = 2,
            ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_QUALITY = 3,
            ALLOW_REASSIGN_TO_BE_RECTIFIED_NCR_SAFETY = 4,
            ALLOW_REASSIGN_TO_BE_RECTIFIED_SNAG = 5,
            ASSIGN_ISSUE_CREATOR_AS_APPROVER_BY_DEFAULT = 6,
            ASSIGN_QUALITY_CREATOR_AS_APPROVER_BY_DEFAULT = 7,
            ASSIGN_SAFETY_CREATOR_AS_APPROVER_BY_DEFAULT = 8,
            ASSIGN_SNAG_CREATOR_AS_APPROVER_BY_DEFAULT = 9,
            BID_EVAL_OTP_EXPIRY_DUR_MIN = 10,
            BLOCK_TIMESHEET_WITHOUT_RES_BOOKING = 11,
            BLOCK_TIMESHEET_WITHOUT_TASK = 12,
            RETAIN_WF_RES_ON_REV = 13,
            TIMESHEET_APPROVAL_LEVEL = 14,
            TIME_ZONE = 15,
            XCHANGE_USE_SOURCE_TRANS_NO = 16,
        }
        /// <summary>WorkFlowSubOperation: the names the callers read (CMail.UpdateBatchMail.cs).</summary>
        public enum WorkFlowSubOperation
        {
            ApprovedList = 1,
            ApprovedRequestList = 2,
            DelegatedApprovedRequestList = 3,
            DelegatedPendingRequestList = 4,
            DelegatedRejectedRequestList = 5,
            DelegatedRequestOutApprovedList = 6,
            DelegatedRequestOutForApprovalList = 7,
            DelegatedRequestOutRejectedList = 8,
            EscalatedApprovedList = 9,
            EscalatedPendingList = 10,
            EscalatedRejectedList = 11,
            IntegratedUsersList = 12,
            IntegratedUsersSendEmail = 13,
            ObjectFlowCompletedList = 14,
            ObjectFlowPendingList = 15,
            PendingList = 16,
            PendingRequestList = 17,
            PersonalApprovedList = 18,
            PersonalTaskList = 19,
            PrimaryRejectedList = 20,
            ReassignFromList = 21,
            ReassignFromSendEmail = 22,
            ReassignToList = 23,
            ReassignToSendEmail = 24,
            ReassignUsersList = 25,
            ReassignUsersSendEmail = 26,
            RejectedList = 27,
            RejectedRequestList = 28,
            RequestOutApprovedList = 29,
            RequestOutForApprovalList = 30,
            RequestOutRejectedList = 31,
            SecondaryPendingList = 32,
            SecondaryRejectedList = 33,
            SyncApprovedList = 34,
            SyncEscalatedApprovedList = 35,
            SyncEscalatedPendingList = 36,
            SyncEscalatedRejectedList = 37,
            SyncIntegratedUsersList = 38,
            SyncIntegratedUsersSendEmail = 39,
            SyncObjectFlowCompletedList = 40,
            SyncObjectFlowPendingList = 41,
            SyncPendingList = 42,
            SyncPersonalApprovedList = 43,
            SyncPersonalTaskCompletedList = 44,
            SyncPersonalTaskInProgressList = 45,
            SyncPersonalTaskList = 46,
            SyncPersonalTaskOutCompletedList = 47,
            SyncPersonalTaskOutInProgressList = 48,
            SyncPersonalTaskOutWaitingList = 49,
            SyncPersonalTaskWaitingList = 50,
            SyncPrimaryRejectedList = 51,
            SyncRejectedList = 52,
            SyncSecondaryPendingList = 53,
            SyncSecondaryRejectedList = 54,
            SyncWorkFlowApprovedRequestList = 55,
            SyncWorkFlowPendingRequestList = 56,
            SyncWorkFlowRejectedRequestList = 57,
            SyncWorkFlowRequestOutApprovedList = 58,
            SyncWorkFlowRequestOutForApprovalList = 59,
            SyncWorkFlowRequestOutRejectedList = 60,
        }
        /// <summary>ACTION_PERFORMED: the names the callers read (CProjects.UpdateProject.cs).</summary>
        public enum ACTION_PERFORMED
        {
            PROJECT_AGEING_DAYS_SUCCESS = 1,
            PROJECT_APPRSTATUSCODE_SUCCESS = 2,
            PROJECT_AREA_SUCCESS = 3,
            PROJECT_CORRESPONDENCE_SUCCESS = 4,
            PROJECT_DOCLINKTYPES_MANAGE = 5,
            PROJECT_DOCTEMPLATE_SUCCESS = 6,
            PROJECT_DOCUMENT_SUCCESS = 7,
            PROJECT_DOC_NUM_TEMPLATE_SUCCESS = 8,
            PROJECT_FILE_MATCHING_OPTION_SUCCESS = 9,
            PROJECT_GENEALOGY_SUCCESS = 10,
            PROJECT_INFO_SUCCESS = 11,
            PROJECT_INTSTATUSCODE_SUCCESS = 12,
            PROJECT_IP_ADDRESS = 13,
            PROJECT_LIFECYCLE_SUCCESS = 14,
            PROJECT_LINEITEMS_SUCCESS = 15,
            PROJECT_MEETINGBOARD_SUCCESS = 16,
            PROJECT_MOMTEMPLATE_SUCCESS = 17,
            PROJECT_ORDERREFERENCE_SUCCESS = 18,
            PROJECT_ORDERTYPES_SUCCESS = 19,
            PROJECT_RESOURCE_SUCCESS = 20,
            PROJECT_ROLE_COST_SUCCESS = 21,
            PROJECT_RULE_ACCESS_SUCCESS = 22,
            PROJECT_RULE_SUCCESS = 23,
            PROJECT_SERVERCONFIG_SUCCESS = 24,
            PROJECT_SYSTEM_SUCCESS = 25,
            PROJECT_TENDER_TRANSTYPE_LCS_SUCCESS = 26,
            PROJECT_TIMELOG_LOCK_EXCEPTIONS_SUCCESS = 27,
            PROJECT_TRANSTYPE_SUCCESS = 28,
            PROJECT_TRNS_TYPE_DIST_LIST = 29,
            PROJECT_VIEW_RESOURCE_SUCCESS = 30,
        }
        /// <summary>UserTable: the names the callers read (CMaster.GetDistributionListDetails.cs, CMasterMngr.cs).</summary>
        public enum UserTable
        {
            USER_GROUP_MSTR = 1,
            USER_MSTR = 2,
            USER_PERSONAL_SETTINGS = 3,
        }
        /// <summary>CMsgChangeManagement: the names the callers read (CChangeManagement.ValidateCreateCR.cs).</summary>
        public enum CMsgChangeManagement
        {
            CRIDIgnoredasfasttrackrevisionsarenotallowedforthedoctype = 1,
            CROngoingByUnlockedCRIDkindlytryagainafterapprovalorrejection = 2,
            CategoryIDDoesnotexists = 3,
            CategoryIsMissing = 4,
            CrRefNoExistsManual = 5,
            CrationProjNotFound = 6,
            CrationProjNotFoundManual = 7,
            Crrefnoexists = 8,
            DetailsReadFailed = 9,
            DocTypeDetailsMissing = 10,
            DocumentnotinReleasedstate = 11,
            GENOKeyNotFound = 12,
            InvalidCrRefNo = 13,
            InvalidCreateCrInput = 14,
            LCSCodeDoesnotexists = 15,
            LCSProjectRleationDoesnotexists = 16,
            MultipleRevisionAllowed = 17,
            NextUserRevNoandUserRevNoValuesame = 18,
            ObjectIDandTypenotmechwithCRObjectdetails = 19,
            ObjectIDnotexists = 20,
            ProjectIDnotexists = 21,
            QueryFailed = 22,
            ReasonCodeDoesnotexists = 23,
            RevSeriesandRevNoNotexists = 24,
            Unknown = 25,
            UserdefinedRevisionnotexists = 26,
            bomMasterFailed = 27,
            invalidPartStatus = 28,
            invalidbomStatus = 29,
        }
        /// <summary>PSTable: the tables of an activity as CMaster.UpdateActivityMaster and GetMasterOldData name them, read by CMasterMngr.cs with ToString().</summary>
        public static class PSTable
        {
            public const string ACTIVITY_MASTER = "TSHT_ACTIVITY_MASTER";
            public const string TSHT_ACTIVITY_DETAILS = "TSHT_ACTIVITY_DETAILS";
            public const string TSHT_ACTIVITY_DISCIPLINE = "TSHT_ACTIVITY_DISCIPLINE";
            public const string TSHT_ACTIVITY_ORDER_TYPE = "TSHT_ACTIVITY_ORDER_TYPE";
            public const string TSHT_ACTIVITY_WORKFLOW = "TSHT_ACTIVITY_WORKFLOW";
        }
        /// <summary>WorkflowMailSubOperation: the names the callers read (CMail.UpdateBatchMail.cs).</summary>
        public enum WorkflowMailSubOperation
        {
            FinalApprove = 1,
            FinalReject = 2,
            LicensePurchase = 3,
            PrimaryApprove = 4,
            PrimaryReject = 5,
            Reassign = 6,
            ReassignApprove = 7,
            ReassignOwner = 8,
            ReassignOwnerApprove = 9,
            ReassignOwnerReject = 10,
            ReassignReject = 11,
            Reminder = 12,
            RepSvrReceive = 13,
            RepSvrSend = 14,
            RepSvrSendReminder = 15,
            SMS = 16,
            SMSReminder = 17,
            SecondaryApprove = 18,
            SecondaryReject = 19,
            ShortCircuit = 20,
            Withdraw = 21,
        }
        /// <summary>ProjectsMessages: the names the callers read (CProjects.ValidateManageRule.cs).</summary>
        public enum ProjectsMessages
        {
            ERROR_RULE_IS_LINKED = 1,
            INVALID_ATTRB_COL = 2,
            INVALID_COMP_PERCENTAGE = 3,
            INVALID_CUST_RULE_INTERNAL_TEXT = 4,
            INVALID_FORECAST_FINISH_DATE = 5,
            INVALID_FORECAST_FINISH_FROM_DATE = 6,
            INVALID_FORECAST_FINISH_TO_DATE = 7,
            INVALID_PLAN_FINISH_DATE = 8,
            INVALID_PLAN_FINISH_FROM_DATE = 9,
            INVALID_PLAN_FINISH_TO_DATE = 10,
            INVALID_RULE = 11,
            MANDATORY_PARMS_UNSPECIFIED = 12,
            MAX_RULE_LEVEL_EXCEEDED = 13,
            RULE_LEVEL_INVALID_GRID_DATA = 14,
            RULE_NAME_EXISTS = 15,
            VAL_INVALID_COMP_PERCENTAGE_RULE = 16,
            VAL_INVALID_CUSTOM_PROGRESS_RULE = 17,
            VAL_INVALID_CUST_PROGRESS_MANUAL_PERCENTAGE = 18,
            VAL_INVALID_LEVEL_CODE = 19,
            VAL_INVALID_ORDER_ID = 20,
            VAL_MANAGE_RULE_FAILED = 21,
        }
        /// <summary>MessageContentType: the names the callers read (CWorkflow.GetRoutingMessagesBulk.cs).</summary>
        public enum MessageContentType
        {
            ContentType_Html = 1,
            ContentType_Plain_Text = 2,
        }
        /// <summary>UpdateActionFlag: the names the callers read (CProjects.ValidateManageRule.cs).</summary>
        public enum UpdateActionFlag
        {
            Updated = 1,
        }
        /// <summary>ReasonCodes: the names the callers read (CWorkflow.ValidateReDirect.cs).</summary>
        public enum ReasonCodes
        {
            CMP_CURR_STG_HELD_BY_USER = 1,
            CMP_SEQUENCEPLANDATE_ERROR = 2,
            GEN_INVALID_PLAN_DATE = 3,
            REDIRECT_ALREADY_PERFORMED = 4,
            REDIRECT_CANCELLED_DOC_REVIEW_CHECK = 5,
            REDIRECT_DOC_CHECKED_OUT = 6,
            REDIRECT_EXCEPTION = 7,
            REDIRECT_INACTIVE_OBJECT = 8,
            REDIRECT_INVALID_PARMS = 9,
            REDIRECT_INVALID_ROBOS_TYPE = 10,
            REDIRECT_INV_OBJECT_DETAILS = 11,
            REDIRECT_MOVING_WFSTG_DISALLOWED = 12,
            REDIRECT_NOT_RC_WORKFLOW_TYPE = 13,
            REDIRECT_PARMS_NOT_SEEN = 14,
            REDIRECT_RUN_ID_NOT_AVAILABLE = 15,
            REDIRECT_TRANS_NOT_AVAIL = 16,
            REDIRECT_UPDATE_STAGE_STATUS_FAILED = 17,
            REDIRECT_WFRUN_INVALID_STATUS = 18,
            SND_APR_STATUS_CODE_NOT_FOUND = 19,
        }
        /// <summary>MailSqls: the names the callers read (CMail.UpdateBatchMail.cs).</summary>
        public enum MailSqls
        {
            GetBatchMailDetail = 1,
            GetBatchMailTeamLeads = 2,
            GetOperationId = 3,
            GetPendingMail = 4,
            GetPendingMailAction = 5,
            GetPendingWFMail = 6,
            GetPendingWFMailAction = 7,
            GetRoutingWFMailDetail = 8,
            GetSubjectPrefix = 9,
            GetWFMailAction = 10,
            GetWFMailActionItems = 11,
            GetWFMailEmailId = 12,
            InsertMailBatchMail = 13,
            InsertMailWFAction = 14,
            UpdateApproveRejectStatus = 15,
        }
        /// <summary>Message_Constants: the names the callers read (CMaster.ValidateCreateWFTeamMaster.cs).</summary>
        public enum Message_Constants
        {
            IS_CALENDAR_IDS_EXISTS = 8401,
            IS_GROUP_CODES_EXISTS = 8402,
            IS_INVALID_ORIGIN_EXISTS = 8416,
            IS_INVALID_USERS_EXISTS = 8404,
            IS_USERS_EXISTS = 8405,
            IS_WF_ID_EXISTS = 8409,
            IS_WF_STAGE_EXISTS_FOR_WF_ID = 8415,
            IS_WF_STAGE_LINK_EXISTS_FOR_WF_ID = 8408,
        }
        /// <summary>MasterOpsCode: the names the callers read (CMaster.ManageOrigin.cs).</summary>
        public enum MasterOpsCode
        {
            Insert = 1,
            Remove = 3,
            Update = 2,
        }
        /// <summary>PMSQLs: the names the callers read (CProjects.ManageArea.cs).</summary>
        public enum PMSQLs
        {
            GetAreaDetailsByOrdAreaId = 1,
            GetMaxSlNoByParentOrdAreaId = 2,
            GetOrderAreaDetails = 3,
            RemoveOrderAreaResources = 4,
            RemoveOrderAreaResources1 = 5,
            RemoveOrderAreaResourcesSub = 6,
            RemoveOrderAreaSUb = 7,
            RemoveOrderAreaSUbByORDAREAID = 8,
            UpdateInstanceOrderAreaMap = 9,
            UpdateOrderArea = 10,
            UpdateOrderAreaSlNo = 11,
            UpdateOrderTaskMapArea = 12,
            UpdateTaskProjWbArea = 13,
        }
        /// <summary>Er: the names the callers read (CDocument.ValidateDocumentSearch.cs).</summary>
        public enum Er
        {
            GENNIOPERR = 1,
            InCSTDV = 2,
            InvDCDF = 3,
            InvDIE = 4,
            InvDIN = 5,
            NrExIPD = 6,
            NrExTCTD = 7,
            NrIDtays = 8,
            NrIDtyds = 9,
            OperationIsYetToBeImplemented = 10,
        }
        /// <summary>Tender_Messages: the names the callers read (CTender.ValidateSubmitBid.cs).</summary>
        public enum Tender_Messages
        {
            Rx_BID_CAN_NOT_BE_ADDED_IN_TENDER_CLOSED_STATUS = 1,
            Rx_BID_INVITED_STATUS_EDIT = 2,
            Rx_BID_INVITED_STATUS_SUBMIT = 3,
            Rx_BID_IS_EMPTY = 4,
            Rx_BID_NOT_EXISTS = 5,
            Rx_BID_PUBLISHED_STATUS_ADD = 6,
            Rx_BID_PUBLISHED_STATUS_SUBMIT = 7,
            Rx_CAN_NOT_EDIT_IN_SUBMITTED_STATE = 8,
            Rx_SUBMISSION_DATE_IS_OVER = 9,
            TenderBid_RateNotUpdated = 10,
        }
        /// <summary>UserRecordStatus: the names the callers read (CTimeSheet.ValidateApprove.cs).</summary>
        public enum UserRecordStatus
        {
            ApprovalRejected = TimeSheet.Status.SendBack,
            Approved = TimeSheet.Status.Approved,
            Invoiced = 7,
            New = TimeSheet.Status.Submitted,
            Rejected = TimeSheet.Status.Rejected,
        }
        /// <summary>MessageFlags: the names the callers read (CWorkBreakdownStructure.ManageResourceActualDuration.cs).</summary>
        public enum MessageFlags
        {
            Show = 1,
        }
        /// <summary>CustomCharClassLinkOperations: the names the callers read (CCustomProperties.ManageCustomCharClassLink.cs); 0, 1 and 2 as ValidateManageCustomCharClassLink (CCustomProperties.ValidateManageCustomCharClassLink.cs) treats them.</summary>
        public enum CustomCharClassLinkOperations
        {
            Add = 0,
            Edit = 1,
            Delete = 2,
        }
        /// <summary>Preloaded_ErrorMsgs: the names the callers read (CMaster.RemoveTypeMaster.cs).</summary>
        public enum Preloaded_ErrorMsgs
        {
            CriticalError = 1,
            DistributionListIDInvalid = 2,
            FetchTypeMasterFailed = 3,
            NoTypeMaster = 4,
            TemplateAlreadyAssigned = 5,
            TypeHasMoreThanOneDocumentOperationForAMailOperation = 6,
            TypeWithNoTemplateOperationMailAssign = 7,
        }
        /// <summary>CustomPropertyActions: the names the callers read (CCustomProperties.ManageCustomCharClassLink.cs); numbered apart from CustomPropertiesActions, which the same file reads from the same module.</summary>
        public enum CustomPropertyActions
        {
            CustomCharClassLinkObsolete = 101,
            DeleteCustomCharClassLink = 102,
            DeleteCustomClassChar = 103,
            ErrManageCustomCharClassLink = 104,
            GetCustomCharMstrProperties = 105,
            GetCustomClassCharLinkProperties = 106,
            UpdateCustomCharClassLink = 107,
        }
        /// <summary>ModulesSql: the names the callers read (CDefectManagement.GetIssueGroupDetails.cs).</summary>
        public enum ModulesSql
        {
            RemoveIssueGroup = 1,
            RemoveIssueGroupIssues = 2,
            RemoveIssueGroupNotificationUsers = 3,
            RemoveIssueGroupResolve = 4,
            ZIssueGroupClosureUsers = 5,
            ZIssueGroupDetails = 6,
            ZIssueGroupNotificationUsers = 7,
            ZIssueGroupResolveUsers = 8,
        }
        /// <summary>BizLogicSql: the names the callers read (CNumberGenerator.GetSchemaNextAutoNumber.cs).</summary>
        public enum BizLogicSql
        {
            IUD_GET_DEFAULT_MASTER_DATA = 1,
            TRANSL_GETNEXTAUTONUMBER = 2,
            TRANSL_GETNEXTAUTONUMBERUNUSED = 3,
            TRANSL_GETNEXTAUTONUMBER_BY_FILL_BLANK = 4,
            TRANSL_GETNEXTAUTONUMBER_BY_VALUE = 5,
            TRANSL_GETNEXTAUTONUMBER_BY_VALUE_NODEP = 6,
            TRANSL_LOADPROCESSBLKSBYID = 7,
            TRANSL_RESERVE_BLOCK_BY_KEY = 8,
        }
        /// <summary>ValidationCategories: the names the callers read (CWorkBreakdownStructure.GetSchemaCreateTaskRule.cs).</summary>
        public enum ValidationCategories
        {
            Initial = 1,
        }
        /// <summary>SQLTask: the names the callers read (CWorkBreakdownStructure.AttachRelatedItem.cs); GetTask is the plain task query #4 that the same file reads by its number.</summary>
        public enum SQLTask
        {
            GetTask = 4,
            InsertIntoTaskTemplateItemDetails = 2,
            UpdateTask = 3,
            UpdateTaskTemplateForAllProcesses = 1,
            UpdateTaskTemplateForAllWFActivities = 5,
            UpdateTaskTemplateForAllWFItems = 6,
            UpdateTaskTemplateItemDetails = 7,
            UpdateWorkStatus = 8,
        }
        /// <summary>CBInfoQueries: the names the callers read (CProjects.ValidateManageRule.cs).</summary>
        public enum CBInfoQueries
        {
            GetCBInfoControlField = 1,
            GetControlFieldsFromRuleId = 2,
            GetOrderRuleLinkCount = 3,
            GetRulesSetId = 4,
        }
        /// <summary>PublicQueries: the names the callers read (CProjects.ValidateManageRule.cs).</summary>
        public enum PublicQueries
        {
            GetOrderDescription = 1,
            GetOrderInfo = 2,
            GetResultSetFromLookupSQL = 3,
            PrjGetRuleCount = 4,
            PrjGetRuleDescriptionCount = 5,
        }
        /// <summary>BidVendorStatus: the names the callers read (CTender.ValidateSubmitBid.cs).</summary>
        public enum BidVendorStatus
        {
            Accepted = Tender.VendorStatus.Accepted,
            Invited = Tender.VendorStatus.Invited,
            Submitted = Tender.VendorStatus.Submitted,
        }
        /// <summary>DataContractMessages: the names the callers read (CTimeSheet.ReSubmitTimeSheet.cs).</summary>
        public enum DataContractMessages
        {
            CatchMessage = 1,
            InputEmpty = 2,
            NoRecordMessage = 3,
        }
        /// <summary>CustomCharacteristicClass: the names the callers read (CMaster_CustomCharClassMaster.cs).</summary>
        public enum CustomCharacteristicClass
        {
            CUSTOM_CHARACTERISTIC_CLASS_NOT_FOUND = 1,
            CUSTOM_CHARACT_CLASS_CHILD_EXISTS = 2,
            MODULE_NAME = 3,
            ROW_REQUIRED = 4,
        }
        /// <summary>CQryChangeManagement: the names the callers read (CChangeManagement.ValidateCreateCR.cs).</summary>
        public enum CQryChangeManagement
        {
            ConfSettings = 1,
            DocumentNameDetails = 2,
            ObjectProjectDetails = 3,
            PartStatus = 4,
            bomStatus = 5,
        }
        /// <summary>CustomPropertiesMessage: the names the callers read (CCustomProperties.ManageCustomCharClassLink.cs).</summary>
        public enum CustomPropertiesMessage
        {
            CharLinksNotFound = 1,
            ClassCharNotFound = 2,
            INVALID_CLASS_ID = 3,
            SystemError = 4,
        }
        /// <summary>JMSStatus: the names the callers read (CJointMeasurementSheet.ValidateManageJMS.cs, CJointMeasurementSheet.ManageJMS.cs).</summary>
        public enum JMSStatus
        {
            // ManageJMS writes the approver's quantities on an Approved sheet, the POSTED one ValidateManageJMS checks them on:
            // SubmitJMS's 1, the only status ApproveJMS takes (so an approved sheet keeps 1).
            Approved = POSTED,
            // A sheet with no stored status reads 0 (ValidateManageJMS); ManageJMS stores a new sheet as Submitted and
            // SubmitJMS takes only a sheet of status 0.
            NEW = 0,
            // ValidateManageJMS checks the approver's quantities on a POSTED sheet, the one ApproveJMS then takes: SubmitJMS's 1.
            POSTED = 1,
            SAVED = 4,
            Submitted = NEW,
        }
        /// <summary>ObjectOperation: the names the callers read (CMail.UpdateBatchMailId.cs).</summary>
        public enum ObjectOperation
        {
            DELETE = 1,
            POST = 2,
            REASSIGN_WITH_TEAM = 3,
        }
        /// <summary>InputPropertiesTable: the names the callers read (CProjects.UpdateProject.cs).</summary>
        public enum InputPropertiesTable
        {
            CHAR_FIELD = 1,
            CHAR_VALUE = 2,
            LOV_ID = 3,
        }
        /// <summary>DatabaseColumns: the names the callers read (CRequestForInformation.ReplyForwardedRFI.cs).</summary>
        public enum DatabaseColumns
        {
            LOGIN_NAME = 1,
            ORDER_ID = 2,
            USERDISABLED = 3,
            USER_ID = 4,
        }
        /// <summary>CREATE_CR_MODE: the names the callers read (CChangeManagement.ValidateCreateCR.cs).</summary>
        public enum CREATE_CR_MODE
        {
            Manual = 1,
        }
        /// <summary>ADDRESS_TYPE: the names the callers read (CDefectManagement.UpdateSnag.cs).</summary>
        public enum ADDRESS_TYPE
        {
            TO = 1,
        }
        /// <summary>DataBase: the names the callers read (CDocument.CopyFromVault.cs).</summary>
        public enum DataBase
        {
            Data_not_found = 1,
            Database_access = 2,
            Exception = 3,
        }
        /// <summary>MsgIconType: the names the callers read (CProjects.CopyPasteProjectRule.cs).</summary>
        public enum MsgIconType
        {
            Error = 1,
        }
        /// <summary>SecurityMsgCode: the names the callers read (CSecurity.ValidateCreatePropertySecurityUserWise.cs).</summary>
        public enum SecurityMsgCode
        {
            GenoInvalid = 1,
            GroupPropNMasterGrp = 2,
            NoOrder = 3,
            PropMasterGrp = 4,
            UserNotFound = 5,
        }
        /// <summary>SnagsStatus: the names the callers read (CDefectManagement.NotifySnag.cs).</summary>
        public enum SnagsStatus
        {
            Closed = 5,
            Cancelled = 6,
        }
        /// <summary>DocState: the names the callers read (CDocument.Revise.cs). Revise makes a released document work in
        /// progress again (NONE, Document.Status.WorkInProgress as stored); RELEASED is the status Release writes.</summary>
        public enum DocState
        {
            NONE = Document.Status.WorkInProgress,
            RELEASED = DocumentStatus.Released,
        }
        /// <summary>DocumentModuleMessage: the names the callers read (CDocument.GetTaskLinkedDocsAttachments.cs).</summary>
        public enum DocumentModuleMessage
        {
            DOC_INFO_DATA_SET_NULL = 1,
            INPUT_DATASET_NULL = 2,
        }
        /// <summary>CommonModuleMessage: the names the callers read (CDocument.GetTaskLinkedDocsAttachments.cs).</summary>
        public enum CommonModuleMessage
        {
            EXCEPTION_OCCURED_WITH_PARM = 1,
            NO_DATA_FOUND = 2,
        }
        /// <summary>AttachmentType: the names the callers read (CJointMeasurementSheet.GetJMSDetails.cs).</summary>
        public enum AttachmentType
        {
            JMS = 1,
            JMS_ATTACHMENTS = 2,
            JMS_ITEMS = 3,
            JMS_REFERENCE = 4,
        }
        /// <summary>TablesInDataSet: the names the callers read (CNumberGenerator.GetNumberingTemplateMasterDetails.cs).</summary>
        public enum TablesInDataSet
        {
            BlockDetails = 1,
            BlockLinks = 2,
            TemplateList = 3,
            TemplateMaster = 4,
        }
        /// <summary>GlobalTables: the names the callers read (CProjects.UpdateProject.cs).</summary>
        public enum GlobalTables
        {
            ORDER_MASTER = 1,
            ORDER_RESOURCES = 2,
            USERMASTER = 3,
        }
        /// <summary>InputMainTable: the names the callers read (CProjects.UpdateProject.cs).</summary>
        public enum InputMainTable
        {
            OBJECT_ID = 1,
            OBJECT_TYPE = 2,
            PROCESS_ID = 3,
        }
        /// <summary>ProjectsEvents: the names the callers read (CProjects.ManageLifecycle.cs).</summary>
        public enum ProjectsEvents
        {
            ERRORINVALIDINPUTPARMS = 1,
            TECHNICALFAILURE = 2,
        }
        /// <summary>CustomProgressType: the names the callers read (CProjects.ValidateManageRule.cs).</summary>
        public enum CustomProgressType
        {
            MANUAL = 1,
        }
        /// <summary>ErrorFlowControl: the names the callers read (CTender.GetVendorBidRoomDetails.cs).</summary>
        public enum ErrorFlowControl
        {
            Continue = 1,
        }
        /// <summary>ApprovalLevel: the names the callers read (CTimeSheet.ValidateApprove.cs).</summary>
        public enum ApprovalLevel
        {
            ApprovalByMem = 1,
            NoApproval = 2,
        }
        /// <summary>WbsMsgs: the names the callers read (CWorkBreakdownStructure.OverrideRuleCriteriaOld.cs).</summary>
        public enum WbsMsgs
        {
            EXCEPTION_OCCURED = 1,
            REQUIRED_VALUES_MISSING = 2,
        }
        /// <summary>BomStatus: the names the callers read (CChangeManagement.ValidateCreateCR.cs).</summary>
        public enum BomStatus
        {
            Approved = ObjectLockStatus.CheckedIn,
            InDevelopment = ObjectLockStatus.Pending,
        }
        /// <summary>MessageRank: the names the callers read (CCost.GetCommitmentInvoiceDetails.cs).</summary>
        public enum MessageRank
        {
            FATAL_ERROR = 1,
        }
        /// <summary>CustomPropertiesActions: the names the callers read (CCustomProperties.ManageCustomCharClassLink.cs).</summary>
        public enum CustomPropertiesActions
        {
            PopulateCharMasterDetails = 1,
            PopulateCharMastersFilterProperties = 2,
        }
        /// <summary>ExtMailOperations: the names the callers read (CDefectManagement.UpdateSnag.cs).</summary>
        public enum ExtMailOperations
        {
            SNAGS_BY_USERS = 1,
        }
        /// <summary>ExtMailSubOperations: the names the callers read (CDefectManagement.UpdateSnag.cs).</summary>
        public enum ExtMailSubOperations
        {
            CLOSURE_USER = 1,
            DEFECT_BY_USER = 2,
            NOTIFICATION_USER = 3,
        }
        /// <summary>ExternalEmailTypes: the names the callers read (CDefectManagement.UpdateSnag.cs).</summary>
        public enum ExternalEmailTypes
        {
            SNAG_CLOSURE_PENDING = 1,
        }
        /// <summary>ListOfValuesType: the names the callers read (CDocument.ValidateDocumentSearch.cs), numbered as the search's MakeFilterCondition (CDocument.BulkCopyFile) reads DATA_TYPE: 0 and 2 numbers, 3 dates.</summary>
        public enum ListOfValuesType
        {
            Text = 0,
            Num = 2,
            Date = 3,
        }
        /// <summary>MailServerType: the names the callers read (CMail.ValidateDeleteMailFromMailServer.cs).</summary>
        public enum MailServerType
        {
            EXCHANGE = 1,
            IMAP = 2,
            POP = 3,
        }
        /// <summary>MailWFTeam: the names the callers read (CMail.UpdateBatchMail.cs).</summary>
        public enum MailWFTeam
        {
            Personal = 1,
        }
        /// <summary>WFTran: the names the callers read (CMail.UpdateBatchMailId.cs).</summary>
        public enum WFTran
        {
            GET_CHECK_REASSIGN_USER_EXISTS = 1,
            GET_REASSIGNED_USER_INFO = 2,
            IDENTFYFIRSTSTAGESUSER = 3,
        }
        /// <summary>TypeCategory: the names the callers read (CMaster.RemoveTypeMaster.cs).</summary>
        public enum TypeCategory
        {
            Standard = 1,
            StandardWithMailNotification = 2,
        }
        /// <summary>ObjectMaster: the names the callers read (CMaster.ManagePredefinedLov.cs).</summary>
        public enum ObjectMaster
        {
            Block = 1,
        }
        /// <summary>PreDefinedOption: the names the callers read (CMaster.ManagePredefinedLov.cs).</summary>
        public enum PreDefinedOption
        {
            // As CMaster.ManagePredefinedLov's ValidateManagePredefinedLov reads OPERATION_ID: 0 new (Add right, value checks), 1 changed value, 2 ids left out of the held values.
            Delete = 2,
            Edit = 1,
            New = 0,
        }
        /// <summary>MessageWeightage: the names the callers read (CMasterMngr.cs).</summary>
        public enum MessageWeightage
        {
            High = 1,
        }
        /// <summary>OperationCode: the names the callers read (CRiskManagement.GetDeletedRiskList.cs).</summary>
        public enum OperationCode
        {
            eUITabRiskAdded = 1,
            eUITabRiskItemEdited = 2,
        }
        /// <summary>CQryChange: the names the callers read (CChangeManagement.ValidateCreateCR.cs).</summary>
        public enum CQryChange
        {
            DocTypeDtls = 1,
            DocumentDetails = 2,
        }
        /// <summary>Replication: the names the callers read (CDocument.CopyFromVault.cs).</summary>
        public enum Replication
        {
            GetChunkSizeConfiguration = 1,
            GetSystemConfiguration = 2,
        }
        /// <summary>DBProcedures: the names the callers read (CDocument.ManageFileOrigin.cs).</summary>
        public enum DBProcedures
        {
            DocumentFileOriginRemove = 1,
            DocumentFileOriginUpdate = 2,
        }
        /// <summary>ORDERS: the names the callers read (CJointMeasurementSheet.ValidateManageJMS.cs).</summary>
        public enum ORDERS
        {
            ContractProjectClosed = 1,
            EnquiryProjectClosed = 2,
        }
        /// <summary>ORDER_SQL_MAPPING: the names the callers read (CJointMeasurementSheet.ValidateManageJMS.cs).</summary>
        public enum ORDER_SQL_MAPPING
        {
            OWNER = 1,
        }
        /// <summary>LoginMessages: the names the callers read (CMail.ExtractImageFromMailMessage.cs).</summary>
        public enum LoginMessages
        {
            mGenerateOTP = 1,
            mOtpMissing = 2,
        }
        /// <summary>WorkflowSqls: the names the callers read (CMail.UpdateBatchMail.cs).</summary>
        public enum WorkflowSqls
        {
            GetStageCondition = 1,
            GetStageConditions = 2,
        }
        /// <summary>BatchQuery: the names the callers read (CMail.UpdateBatchMailId.cs).</summary>
        public enum BatchQuery
        {
            GETENHANCEDMAILLOGICWFWORKFLOWINFOFORMAIL = 1,
            GETWFTEAMINFOFORMAILICON = 2,
        }
        /// <summary>MailQuery: the names the callers read (CMail.UpdateBatchMailId.cs).</summary>
        public enum MailQuery
        {
            UPDATEMAILCONFIG = 1,
        }
        /// <summary>TemplateCategory: the names the callers read (CMaster.ManageTemplateMaster.cs).</summary>
        public enum TemplateCategory
        {
            VendorManagement = 1,
        }
        /// <summary>MasterTypes: the names the callers read (CMasterUnGuidedWorkflow.cs).</summary>
        public enum MasterTypes
        {
            UNGUIDEDWORKFLOWSTAGE = 1,
        }
        /// <summary>NumberGeneratorBlockPredefinedLovKW: the names the callers read (CNumberGenerator.GetNumberingTemplateMasterDetails.cs).</summary>
        public enum NumberGeneratorBlockPredefinedLovKW
        {
            BLOCK_LOV_ID = 1,
            LOV_VALUE = 2,
        }
        /// <summary>NumberGenreationModule: the names the callers read (CProjects.UpdateProject.cs).</summary>
        public enum NumberGenreationModule
        {
            PROJECT = 1,
        }
        /// <summary>MetaOperations: the names the callers read (CVendorManagement.GenerateVendorRegistrationOTP.cs).</summary>
        public enum MetaOperations
        {
            Add = 1,
            Update = 2,
        }
        /// <summary>SQLDocument: the names the callers read (CWorkBreakdownStructure.AttachRelatedItem.cs).</summary>
        public enum SQLDocument
        {
            GetDoc = 1,
        }
        /// <summary>FlagStatus: the names the callers read (CWorkBreakdownStructure.AttachRelatedItem.cs).</summary>
        public enum FlagStatus
        {
            Yes = 1,
        }
        /// <summary>ProcAct: the names the callers read (CWorkBreakdownStructure.OverrideRuleCriteriaOld.cs).</summary>
        public enum ProcAct
        {
            GetRuleSetNew = 1,
            UpdateRule = 2,
        }
        /// <summary>PartStatus: the names the callers read (CChangeManagement.ValidateCreateCR.cs).</summary>
        public enum PartStatus
        {
            Approved = Part.Status.Approved,
        }
        /// <summary>ENUM_TYPE: the names the callers read (CChangeManagement.ValidateCreateCR.cs). WORK is the genealogy node whose key
        /// CreateCR's custom properties take as OBJECT_ID: ValidateSaveCustomProperties reads such a key as Independant_Column.</summary>
        public enum ENUM_TYPE
        {
            WORK = (int)Objects.Independant_Column,
        }
        /// <summary>TaskState: the names the callers read (CDocument.Revise.cs).</summary>
        public enum TaskState
        {
            REJECTED = 1,
        }
        /// <summary>WrenchDBCodes: the names the callers read (CDocument.CommentConsolidation.cs).</summary>
        public enum WrenchDBCodes
        {
            GetServerURL = 1,
        }
        /// <summary>ProjectDocuments: the names the callers read (CDocument.CopyFromVault.cs).</summary>
        public enum ProjectDocuments
        {
            BlockReplication = 1,
        }
        /// <summary>CommonUniMessage: the names the callers read (CDocument.GetTaskLinkedDocsAttachments.cs).</summary>
        public enum CommonUniMessage
        {
            NOT_ENOUGH_TABLES = 1,
        }
        /// <summary>DocumentModuleSqlDefinition: the names the callers read (CDocument.GetTaskLinkedDocsAttachments.cs).</summary>
        public enum DocumentModuleSqlDefinition
        {
            GET_DOC_ATTACHMENTS = 1,
        }
        /// <summary>ORDER_STATUS: the names the callers read (CJointMeasurementSheet.ValidateManageJMS.cs).</summary>
        public enum ORDER_STATUS
        {
            COMPLETED = 1,
        }
        /// <summary>PROJECT_ENQUIRY: the names the callers read (CJointMeasurementSheet.ValidateManageJMS.cs).</summary>
        public enum PROJECT_ENQUIRY
        {
            ORDERS_CONTRACT = 1,
        }
        /// <summary>DataConnectorMsg: the names the callers read (CMail.ExtractImageFromMailMessage.cs).</summary>
        public enum DataConnectorMsg
        {
            mExtOrderIdNotExist = 1,
        }
        /// <summary>LcmGenealogyMessage: the names the callers read (CMail.ExtractImageFromMailMessage.cs).</summary>
        public enum LcmGenealogyMessage
        {
            mInvalidGenealogyKey = 1,
        }
        /// <summary>UserMessages: the names the callers read (CMail.ExtractImageFromMailMessage.cs).</summary>
        public enum UserMessages
        {
            mInvalidUserId = 1,
        }
        /// <summary>WorkflowStage: the names the callers read (CMail.UpdateBatchMail.cs).</summary>
        public enum WorkflowStage
        {
            Owner = 1,
        }
        /// <summary>ObjectCategoryID: the names the callers read (CMail.UpdateBatchMail.cs).</summary>
        public enum ObjectCategoryID
        {
            Approval = 1,
        }
        /// <summary>ConfigurationViewsMessage: the names the callers read (CMail.UpdateBatchMail.cs).</summary>
        public enum ConfigurationViewsMessage
        {
            ErrorSavingFromXML = 1,
        }
        /// <summary>Change: the names the callers read (CMail.UpdateBatchMailId.cs).</summary>
        public enum Change
        {
            COULDNTFIND_AVAILABLE_REASSIGN = 1,
        }
        /// <summary>CActionResult: the names the callers read (CMail.GetMailList.DataRequest.cs).</summary>
        public enum CActionResult
        {
            MailDetailsNotFound = 1,
        }
        /// <summary>Maxkeytype: the names the callers read (CMaster.ManageOrigin.cs).</summary>
        public enum Maxkeytype
        {
            Origin = 1,
        }
        /// <summary>NGenResultsDictionaryKW: the names the callers read (CNumberGenerator.GetNumberingTemplateMasterDetails.cs).</summary>
        public enum NGenResultsDictionaryKW
        {
            TEMPLATE_ID = 1,
        }
        /// <summary>ERPStatus: the names the callers read (CPart.ApprovePart.cs).</summary>
        public enum ERPStatus
        {
            NotExisting = 1,
        }
        /// <summary>PMMessages: the names the callers read (CProjects.ManageArea.cs).</summary>
        public enum PMMessages
        {
            ManageAreaExceptionOccured = 1,
        }
        /// <summary>WORKBREAKDOWN_STRUCTURE: the names the callers read (CProjects.UpdateProject.cs).</summary>
        public enum WORKBREAKDOWN_STRUCTURE
        {
            PROGRESS_AS_ON_DATE = 1,
        }
        /// <summary>TimesheetApprovalLevelCode: the names the callers read (CProjects.UpdateProject.cs).</summary>
        public enum TimesheetApprovalLevelCode
        {
            Single_Level = 1,
        }
        /// <summary>PropertyReferenceSources: the names the callers read (CProjects.UpdateProject.cs).</summary>
        public enum PropertyReferenceSources
        {
            EXPLORER = 1,
        }
        /// <summary>USER_MASTER: the names the callers read (CProjects.UpdateProject.cs).</summary>
        public enum USER_MASTER
        {
            USER_ID = 1,
        }
        /// <summary>ExceptionMessage: the names the callers read (CProjects.ValidateManageArea.cs).</summary>
        public enum ExceptionMessage
        {
            INVALIDINPUTPARMS = 1,
        }
        /// <summary>RFI_OPERATION: the names the callers read (CRequestForInformation.ReplyForwardedRFI.cs).</summary>
        public enum RFI_OPERATION
        {
            Modify = 1,
        }
        /// <summary>Utilities_MsgCode: the names the callers read (CSecurity.ValidateCreatePropertySecurityUserWise.cs).</summary>
        public enum Utilities_MsgCode
        {
            TblCntMisMatch = 1,
        }
        /// <summary>BaseClassMessages: the names the callers read (CTender.IsTenderAdministrativeUser.cs).</summary>
        public enum BaseClassMessages
        {
            ERR_DATA_SAVE = 1,
        }
        /// <summary>TaskProgressType: the names the callers read (CWorkBreakdownStructure.ReforecastTaskRule.cs).</summary>
        public enum TaskProgressType
        {
            Units = 1,
        }
        /// <summary>SQLWorkSheet: the names the callers read (CWorkBreakdownStructure.AttachRelatedItem.cs).</summary>
        public enum SQLWorkSheet
        {
            GetDocumentDetail = 1,
        }
        /// <summary>SQLForms: the names the callers read (CWorkBreakdownStructure.AttachRelatedItem.cs).</summary>
        public enum SQLForms
        {
            GetFormDetail = 1,
        }
        /// <summary>StatusUpdateMethod: the names the callers read (CWorkBreakdownStructure.AttachRelatedItem.cs).</summary>
        public enum StatusUpdateMethod
        {
            Manual = 1,
        }
        /// <summary>OrderMsgs: the names the callers read (CWorkBreakdownStructure.OverrideRuleCriteriaOld.cs).</summary>
        public enum OrderMsgs
        {
            RULESET_DOESNOT_EXIST = 1,
        }
        /// <summary>RuleTypes: the names the callers read (CWorkBreakdownStructure.OverrideRuleCriteriaOld.cs).</summary>
        public enum RuleTypes
        {
            Static = 1,
        }
        /// <summary>STAT: the names the callers read (CWorkBreakdownStructure.CompleteTask.cs).</summary>
        public enum STAT
        {
            Pending = 1,
        }
        /// <summary>MSGM: the names the callers read (CWorkBreakdownStructure.CompleteTask.cs).</summary>
        public enum MSGM
        {
            CompleteTask = 1,
        }
        /// <summary>DocVersionStatus: the names the callers read (CWorkflow.ValidateAssign.cs).</summary>
        public enum DocVersionStatus
        {
            UnderRevision = 1,
        }
        /// <summary>RiskCategorySQLs: the names the callers read (CMaster.UpdateRiskCategory.cs).</summary>
        public enum RiskCategorySQLs
        {
            GET_RISK_CATEGORY = 1,
            GET_RISK_CATEGORY_DETAILS = 2,
            RISK_RECORDS_COUNT_FOR_RISK_CATEGORY = 3,
            UPDATE_RISK_CATEGORY = 4,
            UPDATE_RISK_CATEGORY_MATRIX = 5,
            UPDATE_RISK_CATEGORY_SEVERITY = 6,
        }
        /// <summary>reportUploadMessages: the names the callers read (CProjects.ValidateManageArea.cs).</summary>
        public enum reportUploadMessages
        {
            ACCESSNOTALLOWED = 1,
        }
        /// <summary>iSQLExtensions: the names the callers read (CDocument.ManageLiveCommentSessionActvites.cs).</summary>
        public enum iSQLExtensions
        {
            LiveCommentSessionActvities_Delete = 1,
            LiveCommentSessionFiles_Delete_Bulk = 2,
            LiveCommentSessionResources_Delete = 3,
            LiveCommentSessionResources_Record_Check = 4,
        }
        /// <summary>InputTables: the names the callers read (CProjects.UpdateProject.cs).</summary>
        public enum InputTables
        {
            INPUT_MAIN = 1,
            INPUT_PROPERTIES = 2,
            ORDER_CUSTOM_PROPERTY = 3,
        }
        /// <summary>ObjectSubtype: the names the callers read (CDocument.ManageFileOrigin.cs).</summary>
        public enum ObjectSubtype
        {
            Excel = 1,
            HTML = 2,
            JPG = 3,
            PDF = 4,
            PDFWeb = 5,
            Word = 6,
        }
        /// <summary>OperationTypes: the names the callers read (CDocument.ManageLiveCommentSessionActvites.cs).</summary>
        public enum OperationTypes
        {
            Delete = 1,
            New = 2,
            NoChange = 0,
        }
        /// <summary>SQLQueryIndex: the names the callers read (CMail.NotifyLiveCommenting.cs).</summary>
        public enum SQLQueryIndex
        {
            GetUserDetails = 1,
        }
        /// <summary>ErrorCode: the names the callers read (CWorkBreakdownStructure.CompleteTask.cs).</summary>
        public enum ErrorCode
        {
            DBError = 1,
            // Apart from 2: CompleteTask (CWorkBreakdownStructure.CompleteTask) gives WBSDetails 2 as its missing-task-id message.
            ExceptionCaught = 5,
            InvalidTask = 3,
            NoDataInTable = 4,
        }
        /// <summary>timelogValidationEvents: the names the callers read (CProjects.ManageLifecycle.cs).</summary>
        public enum timelogValidationEvents
        {
            INVALIDNOOFCOLUMNS = 1,
        }
        /// <summary>mailOperation: the names the callers read (CProjects.UpdateProject.cs).</summary>
        public enum mailOperation
        {
            PROJECT_MANAGER_CHANGE = 1,
        }
        /// <summary>mailSubOperation: the names the callers read (CProjects.UpdateProject.cs).</summary>
        public enum mailSubOperation
        {
            SEND_MAIL = 1,
        }
    }
}
