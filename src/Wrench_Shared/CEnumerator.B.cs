using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>BalanceContribution values as the callers name them; spellings of one name are aliases.</summary>
        public enum BalanceContribution
        {
            DoesnotcontributetowardsBalance = 1,
        }

        /// <summary>Banners values as the callers name them; spellings of one name are aliases.</summary>
        public enum Banners
        {
        }

        /// <summary>Base values as the callers name them; spellings of one name are aliases.</summary>
        public enum Base
        {
            Error = 1,
            Input_Cannot_Be_Blank = 2,
            Nothing = 3,
        }

        /// <summary>BatonType values as the callers name them; spellings of one name are aliases.</summary>
        public enum BatonType
        {
        }

        /// <summary>BEMessageCodes groups the enums below.</summary>
        public static class BEMessageCodes
        {
            /// <summary>Common values as the callers name them; spellings of one name are aliases.</summary>
            public enum Common
            {
                InputNotProvidedForCreateOperation = 1,
            }
            /// <summary>DM values as the callers name them; spellings of one name are aliases.</summary>
            public enum DM
            {
                ErrorOccurredInCreateSnagMethod = 1,
                SnagCreatedButNotSaved = 2,
            }
        }

        /// <summary>BetaInterval values as the callers name them; spellings of one name are aliases.</summary>
        public enum BetaInterval
        {
            // ValidateBetaDistribution reads a task's BETA_INTERVAL by these: 0 a week (a weekday needed), 1 a month (Task.BetaTimeInterval).
            Business = 1,
            Weekday = 0,
        }

        /// <summary>BidPackageBLL groups the enums below.</summary>
        public static class BidPackageBLL
        {
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                ExceptionOccured = 1,
            }
        }

        /// <summary>BidResponseFromVendor values as the callers name them; spellings of one name are aliases.</summary>
        public enum BidResponseFromVendor
        {
            Approved = 1,
            Rejected = 2,
        }

        /// <summary>BillOfItemQuantity values as the callers name them; spellings of one name are aliases.</summary>
        public enum BillOfItemQuantity
        {
            GetBOQIdFromOrder = 1,
        }

        /// <summary>BillOfQuantity groups the enums below and the numbers callers read from it directly.</summary>
        public static class BillOfQuantity
        {
            public const int BOQ_ID_NOT_VALID = 1;
            public const int BOQ_ITEM_HEADERS = 2;
            public const int GET_BOQ_HEADER_LIST_FAILED = 3;
            /// <summary>ErrorCode values as the callers name them; spellings of one name are aliases.</summary>
            public enum ErrorCode
            {
                BIZ_OBJ_NULL = 1,
                INVALID_BOQ_ID = 2,
                NO_CHILD_ITEMS_FOUND = 3,
                ORDER_STATUS_EERROR = 4,
                REVISION_ALREADY_EXISTS = 5,
                UNEXPECTED_ERROR = 6,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                BILL_OF_QUANTITY = 1,
                BILL_OF_QUANTITY_ITEM = 2,
                BILL_OF_QUANTITY_REVISION = 3,
                BOQ_OPERATION_LOG_ID = OPERATION_LOG,
                // ReviseBOQ takes the id of the revision it writes (BOQ_HDR_REV.BOQ_REV_ID) under this name: the revision counter.
                BOQ_REV_NUMBER_GENERATION_ID = BILL_OF_QUANTITY_REVISION,
                ITEM_ID = BILL_OF_QUANTITY_ITEM,
                OPERATION_LOG = 7,
                OperationLogId = OPERATION_LOG,
            }
            /// <summary>itemProjProperties values as the callers name them; spellings of one name are aliases.</summary>
            public enum itemProjProperties
            {
                oITEMAREAQTY = 1,
                oITEMATTACHMENTS = 2,
                oITEMCUSTOMPROPERTY = 3,
                oITEMDETAILS = 4,
                oITEMIMAGES = 5,
                oITEMRATESPLITUP = 6,
                oLINKEDTASKS = 7,
                oWCS = 8,
            }
            /// <summary>LinkTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum LinkTypes
            {
                Attached = 1,
                Image = 2,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                ACTION_FAILED = 1,
                BAD_ID_GENERATED = 2,
                DATA_FIELD_VALUE_NOT_SET = 3,
                EXCEPTION_OCCURRED = 4,
                ID_RETRIEVAL_FAILED = 5,
                INVALID_BOQ_ITEM_ID = 6,
                SQL_RETRIEVAL_FAILED = 7,
            }
            /// <summary>ObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectTypes
            {
                IMAGE = 1,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                // An item's OPERATION_ID: 0 add, 1 edit, 2 delete (ValidateManageBOQ's comment; BulkImportBOQ's "OPERATION_ID == 0 //ADD").
                ADD = 0,
                EDIT = 1,
                DELETE = 2,
                CREATE_BOQ = 3,
                BOQ_CLEAR = 4,
                GetBOQItemList = 6,
                GetBOQItemList_Recursive = 7,
                GetBOQItemList_TotalCount = 8,
                GetBOQItemRateSplitup = 9,
                nBOQDeleted = 10,
                REMOVE_REVISION = 11,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                RemovedBOQItems = 1,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                ALLOWANCES = 1,
                BOQ_UPDATE = 2,
                DELETE = 3,
                Delete = DELETE,
                EDIT = 4,
                EDIT_REDUCTION = 5,
                GET = 6,
                INCIDENTAL_WORKS = 7,
                Insert = 8,
                // GetBOQItemDetails' and GetBOQList's rights to read a BOQ are the View right of the object type (CAN_VIEW).
                oBOQ_VIEW = VIEW,
                READ = 10,
                REPORTS = 11,
                // ManageBOQ asks the edit of a BOQ item as Update: the EDIT right of the bill of quantities object type (CAN_EDIT).
                Update = EDIT,
                VALUE_ADDED_ADJUSTMENTS = 13,
                VIEW = 14,
                View = VIEW,
                ViewBOQ = VIEW,
                VIEW_DATA = 16,
            }
            /// <summary>SQLCode values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLCode
            {
                BOQ_ITEM = 1,
                BOQ_REVISION_DATA = 2,
                DELETE_BOQ_HDR = 3,
                DELETE_BOQ_HDR_REV = 4,
                DELETE_BOQ_ITEM_HDR = 5,
                DELETE_BOQ_ITEM_REV = 6,
                DELETE_BOQ_ITEM_VERSION = 7,
                ORDER_ID = 8,
            }
            /// <summary>SQLIdentities values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLIdentities
            {
                GetBOQItemAreaQty = 1,
                GetBOQItemAttachmentsPriceBook = 2,
                GetBOQItemIDPriceBook = 3,
                GetBOQItemImagesPriceBook = 4,
                GetBOQItemLinkedTasksPriceBook = 5,
                GetBOQItemPriceBook = 6,
                GetBOQItemRatesSplitup = 7,
                GetBOQItemUsageWithoutStock = 8,
                GetBOQSpecialisationDetailsV1 = 9,
            }
            /// <summary>SQLQueries values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLQueries
            {
                DELETE_BOQ_ITEM_AREA_QTY = 1,
                DELETE_BOQ_ITEM_AREA_QTY_DTL = 2,
                DELETE_BOQ_ITEM_AREAWISE_QUANTITY_DTL = 3,
                DELETE_BOQ_ITEM_ATTACHMENT = 4,
                DELETE_BOQ_ITEM_HDR = 5,
                DELETE_BOQ_ITEM_RATE_SPLITUP = 6,
                DELETE_BOQ_ITEM_RATE_SPLITUP_DTL = 7,
                delete_item_related_objects = 8,
                delete_mapped_budgets_to_boq_item = 9,
                DISABLED_CHILD_ITEMS = 10,
                GET_BOQ_ITEM_DETAILS = 11,
                Update_BOQ_HDR = 12,
                UPDATE_BOQ_ITEM_AREA_QTY_DTL = 13,
                UPDATE_BOQ_ITEM_ATTACHMENT = 14,
                UPDATE_BOQ_ITEM_DTL = 15,
                UPDATE_BOQ_ITEM_RATE_SPLITUP_DTL = 16,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                GET_NEXT_BOQ_IDS_SEQUENCE = 1,
            }
        }

        /// <summary>BIZ_LOGIC_MESSAGE_CODE values as the callers name them; spellings of one name are aliases.</summary>
        public enum BIZ_LOGIC_MESSAGE_CODE
        {
            COMPLETE_NOT_ALLOWED = 16,
            INIT_VALID = 9,
            INVALID_DOCTYPE = 3,
            INVALID_STATUS = 4,
            NO_SUBMITTAL_FILE_ATTACHED = 5,
            PROCESS_ERROR = 6,
            SUBMIT_NOT_ALLOWED = 7,
            UPLOAD_NOT_ALLOWED = 15,
        }

        /// <summary>BIZ_LOGIC_SQL_CODE values as the callers name them; spellings of one name are aliases.</summary>
        public enum BIZ_LOGIC_SQL_CODE
        {
            SUBMITTAL_DOC_TYPE = 30035,
        }

        /// <summary>BizChecklist groups the enums below.</summary>
        public static class BizChecklist
        {
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                CHECKLIST_ALREADY_PRESENT = 1,
                DB_ERROR = 2,
                INVALID_INPUT_PARAMETERS = 3,
            }
        }

        /// <summary>BIZLOGIC values as the callers name them; spellings of one name are aliases.</summary>
        public enum BIZLOGIC
        {
            GET_SUBTASK_COUNT_IN_RULESET_ESSENTIAL_ACTION = 30033,
            UPDATE_RULE_SET_STATUS_BY_TASK_ID = 30034,
        }

        /// <summary>BizLogic groups the enums below and the numbers callers read from it directly.</summary>
        public static class BizLogic
        {
            public const int FailedToReadToken = 1;
            public const int FailedToValidateToken = 2;
            public const int GetLoginDetailsQry = 3;
            public const int GetMailIds = 4;
            public const int GetServerTypeDetails = 5;
            public const int GetUpdateLoginDetailLogoutQry = 6;
            public const int GetUserCodeFromLoginName = 7;
            public const int NoLicenseAvailable = 8;
            public const int ParameterMissing = 9;
            public const int ReleaseUsedLicenceQry = 10;
            public const int TokenGenerationFailure = 11;
            public const int TokenMissing = 12;
            public const int UnAuthorized_Token = 13;
            public const int UnCategorizedError = 14;
            /// <summary>BizLogicFunctions values as the callers name them; spellings of one name are aliases.</summary>
            public enum BizLogicFunctions
            {
                GET_SHAPEATTRIBUTES = 30036,
            }
            /// <summary>BlRdTask values as the callers name them; spellings of one name are aliases.</summary>
            public enum BlRdTask
            {
                ERROR_CHECK_IGNORE_CHILD_SUMMARY_WEIGHTAGE = 28,
                GET_RESOURCE_SPLIT_UP_HDR = 30040,
                GET_ROLE_SPLIT_UP_HDR = 17,
                IS_SUMMARIZE_TASK = 4,
                UPDATE_AUTO_SCHEDULE_MODE = 5,
                GET_RESOURCE_SPLIT_UP_DTLS = 30038,
                GET_RESOURCE_SPLIT_UP_DTLS_DUMMY = 30039,
                GET_ROLE_SPLIT_UP_DTLS = 8,
                GET_ROLE_SPLIT_UP_DTLS_DUMMY = 9,
                GET_PROGRESS_TYPE_FOR_TASK = 30037,
                GET_PREDECESSOR_RULE_DETAIL = 11,
                GET_SUCCESSOR_RULE_TO_REFORECAST = 30041,
            }
            /// <summary>BlTask values as the callers name them; spellings of one name are aliases.</summary>
            public enum BlTask
            {
                FAILED_TO_SET_TASK_SCHEDULE_TYPE = 1,
            }
            /// <summary>CMsg values as the callers name them; spellings of one name are aliases.</summary>
            public enum CMsg
            {
                DUPLICATE_ENTRY = 1,
                DUPLICATE_NOTIFICATION_ENTRY = 20,
                EXCEPTION = 3,
                GETDATAFAILED = 4,
                INPUTDATASETMISSING = 5,
                NOT_ALL_TASK_NOTIFICATIONS_FOUND = 6,
                NOTIFICATION_EXIST = 7,
                NOTIFICATION_ID_IS_NOTUNIQUE = 28,
                NOTIFICATION_LOGIN_NAME_OPTION_ID_COMBINATION_NOT_UNIQUE = 9,
                ORPHAN_RULE_NOTIFICATION_ENTRY = 10,
                OVERALL_RECORDS_FOUND = 11,
                PARENT_TASK_NOTIFICATION_INVALID = 17,
                RECORDS_NOT_FOUND = 13,
                RULE_NOTIFICATION_EXIST = 29,
                TASK_ID_INVALID = 15,
                WBS_IDS_INVALID = 16,
            }
            /// <summary>CSQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum CSQL
            {
                GET_RULE_BY_RULE_ID_AND_LOGIN_NAME_AND_OPTION_ID = 30042,
                GET_TASK_NOTIFICATION_BY_TASK_ID_AND_LOGIN_NAMES_AND_OPTION_IDS = 30043,
                GET_TASK_NOTIFICATIONS_BY_NOTIFICATION_IDS = 9,
                GET_TASK_RULE_NOTIFICATION_BY_TASK_RULE_ID_AND_LOGIN_NAMES_AND_OPTION_IDS = 4,
                GET_TASK_RULE_NOTIFICATIONS_BY_NOTIFICATION_IDS = 5,
            }
            /// <summary>FieldType values as the callers name them; spellings of one name are aliases.</summary>
            public enum FieldType
            {
            }
            /// <summary>MessageCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum MessageCodes
            {
                ExceptionOccurred_s_ = 1,
                UnableToUpdateDataToServer = 9,
            }
            /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
            public enum Messages
            {
                M_ERROR_GET_MESSAGE = 9,
            }
            /// <summary>ObjectOperationId values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectOperationId
            {
                EXTERNAL_EMAIL_ADDRESS = 30044,
                GET_ROUTING_TIME_ZONE = 30045,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                GET_DATA_FOR_MEETING_MARK_CANCEL = 30046,
                GET_DATA_FOR_MEETING_MARK_CANCEL_BODY = 30047,
                GET_DATA_FOR_MEETING_MARK_CANCEL_NOTIFY_BODY = 30048,
                GET_DATA_FOR_MEETING_MARK_CLOSE = 4,
                GET_DATA_FOR_MEETING_MINUTE_MARK_CANCEL = 5,
                GET_DATA_FOR_MEETING_MINUTE_MARK_CLOSE = 30049,
                GET_DATA_FOR_MEETING_USER_TYPE_BODY = 30050,
                GET_DATA_FOR_MEETING_USER_TYPE_BODY_CHECK_OBSERVERS = 8,
                GET_MEETING_USER_TYPE_BODY = 9,
                GET_MINUTES_BODY = 17,
                GET_OPERATION_MAIL_CONFIG = 11,
            }
            /// <summary>ReturnCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ReturnCodes
            {
                // 9 is Task.ReturnCodes.INVALID_INPUT, which CUtility.GetExternalEMailIds also asks of BizLogic: this one takes a number of its own.
                FAILED_OBJECT_ID_FETCH = 96,
            }
        }

        /// <summary>BIZLOGIC_MSGS_PACKAGE_CUSTOMPROPERTIES values as the callers name them; spellings of one name are aliases.</summary>
        public enum BIZLOGIC_MSGS_PACKAGE_CUSTOMPROPERTIES
        {
            DATASET_NULLORNOTENOUGHDATA = 9,
            EXCEPTION_GENERALERROR = 15,
            REMOVECUSTOMPROPERTIES_DATASET_NOTENOUGHDATA = 3,
        }

        /// <summary>BizLogic_Projects groups the enums below and the numbers callers read from it directly.</summary>
        public static class BizLogic_Projects
        {
            public const int sFillOrder = 1;
            public const int sOrderDocLinkTypes = 2;
            public const int sRemoveProjectGroupWiseTransmittalTypeForSingleOrder = 3;
            public const int sRemoveXRefs = 4;
            public const int sUpdateProjectGroupWiseTransmittalTypeForSingleOrder = 5;
            /// <summary>eBaseReturnCode values as the callers name them; spellings of one name are aliases.</summary>
            public enum eBaseReturnCode
            {
                enInvalidInput = 2,
            }
            /// <summary>eInformationCode values as the callers name them; spellings of one name are aliases.</summary>
            public enum eInformationCode
            {
                enDestinationDocLinkTypeDoesNotExist = 201,
                enDuplicateDocTypeExists = 202,
                enModificationNotAllowedforProjectEnquiry = 203,
                enModificationNotAllowedforProjectQuotation = 204,
                enNotAllowedToSetAssociationLinkRules = 205,
            }
            /// <summary>enMessages values as the callers name them; spellings of one name are aliases.</summary>
            public enum enMessages
            {
                enExceptionOccurred = 1,
            }
        }

        /// <summary>BizLogic_ProjectsCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizLogic_ProjectsCodes
        {
            ERROR_EXCEPTION_1 = 1,
            INVALID_REQUEST = 2,
        }

        /// <summary>BIZLOGIC_TASK_MSG values as the callers name them; spellings of one name are aliases.</summary>
        public enum BIZLOGIC_TASK_MSG
        {
            EXCEPTION_OCCURED = 1,
            INVALID_TASK_ID = 2,
        }

        /// <summary>BIZLOGIC_TASK_SQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum BIZLOGIC_TASK_SQL
        {
            GET_WBSGANTT_BY_WBSID = 1,
            GET_WBSGANTT_BY_WBS_ID = GET_WBSGANTT_BY_WBSID,
            UPDATE_PROGRESS_BASED_ON_FORMULA = 2,
            UPDATE_PROGRESS_BASED_ON_MANUAL = 3,
            UPDATE_TASK_ACTUAL_PROGRESS_BASED_ON_FORMULA = 4,
            UPDATE_TASK_ACTUAL_PROGRESS_BASED_ON_MANUAL = 5,
            UPDATE_TASK_TARGET_PROGRESS_BASED_ON_FORMULA = 6,
            UPDATE_TASK_TARGET_PROGRESS_BASED_ON_MANUAL = 7,
            UPDATE_WBSCOMPLETEBASELINEINFORMATIONBYWBS = 8,
            UPDATE_WBSCOMPLETEBYWBS = 9,
            UPDATE_WBSCOMPLETEINFORMATIONBYWBS = 24,
            UPDATE_WBSCOMPLETETASKINFORMATIONBYWBS = 10,
            UPDATE_WBSGANTT_COMPLETE_BASELINE_TEMP_TABLE = 11,
            UPDATE_WBSGANTT_COMPLETE_TEMP_TABLE = 12,
            UPDATE_WBSGANTT_PLAN_BASELINE_TEMP_TABLE = 13,
            UPDATE_WBSGANTT_PLAN_TEMP_TABLE = 14,
            UPDATE_WBSGANTT_USAGE_TEMP_TABLE = 15,
            UPDATE_WBSGANTT_USED_TEMP_TABLE = 16,
            UPDATE_WBSPLANBASELINEINFORMATIONBYWBS = 17,
            UPDATE_WBSPLANBYWBS = 18,
            UPDATE_WBSPLANINFORMATIONBYWBS = 19,
            UPDATE_WBSPLANTASKINFORMATIONBYWBS = 20,
            UPDATE_WBSUSEDBYWBS = 21,
            UPDATE_WBSUSED_FORUSE_BY_WBS = 22,
            UPDATE_WBSUSEDINFORMATIONBYWBS = 23,
        }

        /// <summary>BizLogicBank values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizLogicBank
        {
            HasAccessByResource = 30051,
            HasFolderCompliancePrivilege = 30052,
            HasFolderEditBudgetPrivilege = 29,
            HasFolderEditCommitmentPrivilege = 4,
            HasFolderOtherPrivilege = 5,
            HasFolderPrivilege = 28,
            HasFolderSCOOutcomesPrivilege = 30,
            HasLibFolderPrivilege = 8,
            HasOrgByStatus = 9,
            HasOrgPrivilege = 20,
            HasOrgWithAppPrivilege = 11,
            HasRelatedPrivilege = 12,
            HasSetupPrivilege = 13,
            WithObjPrivilege = 14,
            WithOrgPrivilege = 15,
            WithRelPrivilege = 16,
            WithSetupPrivilege = 17,
            WithWFTeamPrivilege = 18,
            HasLevelPrivilege = 9301,
            WithLevelPrivilege = 9302,
        }

        /// <summary>BizlogicErrorIDs values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizlogicErrorIDs
        {
            NO_RECORDS_FOUND = 1,
            WRENCH_EXCEPTION = 2,
        }

        /// <summary>BizLogicMessage values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizLogicMessage
        {
            EXCEPTION = 1,
            NULL_DATA = 2,
        }

        /// <summary>BizLogicMessageID values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizLogicMessageID
        {
            sGENERALEXCEPTION = 1,
            sINVALIDMETHODPARAMS = 2,
            sINVALIDORDERID = 3,
        }

        /// <summary>BizLogicMessages values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizLogicMessages
        {
            ALLOCATION_LIMIT_FROM_EXPIRED = 1,
            EXCEPTION = 2,
            FAILEDTO = 3,
            FAILED_TO_GET_BLOCK_SEPARATOR = 4,
            ID_NOT_SPECIFIED = 5,
            LINKEDDOCUMENT_NOT_FOUND = 6,
            NULLREQUEST = 7,
            OBJECT_REFERENCE_NOT_SET = 8,
            RECORD_NOT_FOUND = 9,
            REVISIONNO_FAILED = 10,
            SET_LINKED_SEQUENCE_FAILED = 11,
            UNEXPECTED_ERROR = 12,
            WBS_LOCKED_BY_USER = 15,
        }

        /// <summary>BizLogicMessageTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizLogicMessageTypes
        {
            E_EXCEPTION = 15,
            E_INPUTNOTSPECIFIED_ERROR = 9,
            E_INVALID_OBJECTTYPE = 3,
            E_MAX_OBJECT_LIMIT_EXCEEDED = 4,
            E_NOINPUTSCHEMA = 5,
            E_SUBTASK_MISSMATCH = 6,
            E_TASK_NOT_FOUND = 7,
            E_USER_IS_USING_TASK = 16,
        }

        /// <summary>BizLogicMsg values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizLogicMsg
        {
            EXCEPTION = 9,
            INVALID_CALENDAR_INFORMATION = 15,
            INVALID_CONTENT = 3,
            INVALID_FILTER_CRITERIA = 4,
            MISSING_USERGROUP = 5,
            TaskNameAlreadyExists = 6,
            USER_GROUP_NAME_NULL = 7,
        }

        /// <summary>BizLogicProjectsSQLCodes values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizLogicProjectsSQLCodes
        {
            SQL_GET_PROJECT_ORDER_AREA_USAGE = 30053,
            SQL_GET_PROJECT_ORDER_AREA_USAGE_ONLY = 2,
        }

        /// <summary>BizLogicQueries values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizLogicQueries
        {
            GetAllChildTasks = 30054,
            ViewByTask = 30055,
        }

        /// <summary>BizLogicSQLFile values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizLogicSQLFile
        {
            RiskActionItemsCount = 30056,
        }

        /// <summary>BizLogicSQLID values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizLogicSQLID
        {
            sCHECK_RULEID_EXIST = 1,
            sGET_RULE_ATTRIBUTE_LIST = 2,
            sGET_RULE_DETAIL = 3,
            sGET_RULESET_DETAILS = 4,
            sGET_RULESET_HEADER = 5,
            sRULE_DETAILS_ATTRIABUTE_DETAILS = 6,
            sRULE_DETAILS_ATTRIABUTE_HEADER = 7,
        }

        /// <summary>BizlogicSQLIds values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizlogicSQLIds
        {
            GET_CHECKED_OUT_FOLDER_DOCS = 30060,
            GET_RECENT_DOCS = 30061,
            GET_RECYCLED_DOCS = 30062,
        }

        /// <summary>BizLogicSQLs values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizLogicSQLs
        {
            GetActivityMasterDataMST = 1,
            GetMasterDataMST = 2,
            GetNGenBlockMasterDataMST = 3,
            GetORIGINMasterDataMST = 4,
            GetProjectDeadlineDate = 5,
            GetUnCompletedTaskForReschedule = 30057,
            GetUserGroupMasterDataMST = 7,
            GetUserMasterDataMST = 8,
            UpdateTaskRemainingDurationFromWBSId = 9,
        }

        /// <summary>BizLogicTranslationKeys values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizLogicTranslationKeys
        {
            Exception = 9,
        }

        /// <summary>BizLogincCommonOperations values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizLogincCommonOperations
        {
            DocumentLinkedTask = 30058,
            LinkedTasks = 30059,
        }

        /// <summary>BizMessageCode values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizMessageCode
        {
            METADATA = 1,
        }

        /// <summary>BIZSql values as the callers name them; spellings of one name are aliases.</summary>
        public enum BIZSql
        {
            GetRunInfo = 1,
        }

        /// <summary>BizTransmittalMaster values as the callers name them; spellings of one name are aliases.</summary>
        public enum BizTransmittalMaster
        {
            PROJECT_ID = 1,
            TRANS_ID = 2,
        }

        /// <summary>BlobTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum BlobTypes
        {
            mMail = 1,
        }

        /// <summary>BlockType values as the callers name them; spellings of one name are aliases.</summary>
        public enum BlockType
        {
            AUTOGENERATE = 1,
            MANUAL = 2,
            WRENCH = 3,
        }

        /// <summary>BMGT groups the enums below.</summary>
        public static class BMGT
        {
            /// <summary>TableKey values as the callers name them; spellings of one name are aliases.</summary>
            public static class TableKey
            {
                public const string OBJECT = "OBJECT";
            }
        }

        /// <summary>BOM groups the enums below.</summary>
        public static class BOM
        {
            /// <summary>Fields values as the callers name them; spellings of one name are aliases.</summary>
            public enum Fields
            {
                GENO_KEY = 1,
            }
        }

        /// <summary>BOMUsage values as the callers name them; spellings of one name are aliases.</summary>
        public enum BOMUsage
        {
            GetBOMDetails = 1,
        }

        /// <summary>Bool values as the callers name them; spellings of one name are aliases.</summary>
        public enum Bool
        {
            // CPersonalFolder.GetObjectPersonalFolderDetails_1 reads the same ENABLE_PROJ_SECURITY/SHOW_PROJ_INDEPENDENT_DOCS flags as 0/1.
            FALSE = 0,
            TRUE = 1,
        }

        /// <summary>BOOLEAN values as the callers name them; spellings of one name are aliases.</summary>
        public enum BOOLEAN
        {
            // CDefectManagement.ValidateCreateSnag filters the same IS_MANDATORY/IS_OBSOLETE columns with 1 and 0.
            FALSE = 0,
            TRUE = 1,
        }

        /// <summary>BooleanFlag values as the callers name them; spellings of one name are aliases.</summary>
        public enum BooleanFlag
        {
            FalseValue = 1,
            TrueValue = 2,
        }

        /// <summary>BooleanFlags values as the callers name them; spellings of one name are aliases.</summary>
        public enum BooleanFlags
        {
            mYes = 1,
        }

        /// <summary>BOQ_ITEM_DTL_mapper values as the callers name them; spellings of one name are aliases.</summary>
        public enum BOQ_ITEM_DTL_mapper
        {
            BOQ_ITEM_ID = 1,
            BOQ_ITEM_TYPE = 2,
        }

        /// <summary>BOQAttachmentLinkType values as the callers name them; spellings of one name are aliases.</summary>
        public enum BOQAttachmentLinkType
        {
            Attachment = 1,
            Image = 2,
        }

        /// <summary>BOQItem values as the callers name them; spellings of one name are aliases.</summary>
        public enum BOQItem
        {
            Component = 1,
            Grouping = 2,
        }

        /// <summary>BOQItemType values as the callers name them; spellings of one name are aliases.</summary>
        public enum BOQItemType
        {
            Part = 1,
        }

        /// <summary>BR_RiskManagement values as the callers name them; spellings of one name are aliases.</summary>
        public enum BR_RiskManagement
        {
            DuplicateActionName = 1,
            FutureActionDuedate = 2,
            InvalidActionDueDatePostRiskDueDate = 3,
            InvalidActionDueDatePostRiskEndDate = 4,
            InvalidActionDueDatePostRiskStartDate = 5,
            InvalidActionMode = 6,
            InvalidActionPriority = 7,
            RiskActionIDNotFound = 8,
            RiskClosed = 9,
            RiskIdWrong = 10,
            UserUnAuthorizedToCreateAction = 11,
            ValidateCreateRiskActionException = 12,
        }

        /// <summary>BRbizrules values as the callers name them; spellings of one name are aliases.</summary>
        public enum BRbizrules
        {
            COOF_CONVUOMID_PARTID = 1,
        }

        /// <summary>BreakPoint values as the callers name them; spellings of one name are aliases.</summary>
        public static class BreakPoint
        {
            public const int BREAK_POINT_NEGATIVE_ONE = 1;
            public const int BREAK_POINT_ZERO = 2;
        }

        /// <summary>BSQL_RiskManagement values as the callers name them; spellings of one name are aliases.</summary>
        public enum BSQL_RiskManagement
        {
            SelectRiskStatus = 1,
        }

        /// <summary>Budget groups the enums below.</summary>
        public static class Budget
        {
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                GetCostCodeDropDown = 1,
            }
        }

        /// <summary>BulkOperation groups the enums below.</summary>
        public static class BulkOperation
        {
            /// <summary>ProcessStatus of a bulk operation (BULK_OPERATION.PROCESS_STATUS, as the literal callers write it:
            /// 1 every item done, -1 every item failed, -3 some failed); an item's own status is its ReturnCode.</summary>
            public enum ProcessStatus
            {
                Completed_With_Errors = -3,
                Failed = -1,
                PartiallySucceeded = Completed_With_Errors,
                SuccessResult = (int)ReturnCode.Success,
                Sucess = SuccessResult,
            }
        }

        /// <summary>BulkOperationStatus: BULK_OPERATION.PROCESS_STATUS as BulkOperation.ProcessStatus numbers it.</summary>
        public enum BulkOperationStatus
        {
            Failed = (int)BulkOperation.ProcessStatus.Failed,
            PartialFailed = (int)BulkOperation.ProcessStatus.Completed_With_Errors,
            PartialySuccessfu = PartialFailed,
            Success = (int)BulkOperation.ProcessStatus.SuccessResult,
        }

        /// <summary>Bulletin groups the enums below.</summary>
        public static class Bulletin
        {
            /// <summary>Status values as the callers name them; spellings of one name are aliases.</summary>
            public enum Status
            {
                Completed = 2,
                Proposed = 1,
            }
        }

        /// <summary>Business values as the callers name them; spellings of one name are aliases.</summary>
        public enum Business
        {
            CheckCustomPath = 1,
            CheckCustomPathGeneral = 2,
            GetfilenameTemplatData = 3,
            GetRootPathCreationType = 4,
            NameNoData = 5,
            ROOTPATHCREFROMCONFIG = 6,
        }

        /// <summary>BusinessEntities values as the callers name them; spellings of one name are aliases.</summary>
        public enum BusinessEntities
        {
        }

        /// <summary>BusinessRule groups the enums below.</summary>
        public static class BusinessRule
        {
            /// <summary>ActioneeType values as the callers name them; spellings of one name are aliases.</summary>
            public enum ActioneeType
            {
                EMPLOYEE = 1,
                TENDER_VENDOR = 2,
            }
            /// <summary>NotificationEventType values as the callers name them; spellings of one name are aliases.</summary>
            public enum NotificationEventType
            {
                BID_OPENING = 1,
                MAIL = 2,
            }
            /// <summary>NotificationTriggeringType values as the callers name them; spellings of one name are aliases.</summary>
            public enum NotificationTriggeringType
            {
                ACTUAL = 1,
            }
            /// <summary>OPERATION values as the callers name them; spellings of one name are aliases.</summary>
            public enum OPERATION
            {
                Add_Edit = 1,
            }
        }

        /// <summary>BusinessRuleMasters values as the callers name them; spellings of one name are aliases.</summary>
        public enum BusinessRuleMasters
        {
            UDC_CHAR_VALUES = 1,
            UDC_CHAR_VALUES_AGGR = 2,
            UDC_CHAR_VALUES_DELETE = 3,
        }

        /// <summary>BusinessRules values as the callers name them; spellings of one name are aliases.</summary>
        public enum BusinessRules
        {
            WMPT_MSG_EXCEPTION = 1,
            WMPT_MSG_PARAM = 2,
        }
    }
}
