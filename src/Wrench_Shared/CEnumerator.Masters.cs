using System;
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>Masters groups the enums below and the numbers callers read from it directly.</summary>
        public class Masters : MastersBase
        {
            /// <summary>SQL numbers of the distribution lists (bank Modules.eBizLogicMaster).</summary>
            public enum SQLNumber
            {
                eDelDistributionListAdditionalGroup = 20537,
                eDelDistributionListAdditionalUsers = 20538,
                eDelDistributionListExternalUsers = 20539,
                eDelDistributionList = 20540,
                eDLList = 20541,
                eDLExterUserList = 20542,
                eDLGroupsList = 20543,
                eDLUsergListByProject = 20544,
                eDLUsersList = 20545,
                eDLListForCorrespondance = 20546,
                eDLListForCorrespondanceForProject = 20547,
            }
            public const int NationalityId = 20403;
            public const int mNationalityIdFail = 20404;
            public const int UpdateUser = 20405;
            public const int UpdateExtUserAccounts = 20406;
            public const int SetDefaultPlantForUser = 20407;
            public const int UpdateUserPlants = 20408;
            public const int RemoveUserPlants = 20409;
            public const int UpdateUserAuthentication = 20410;
            public const int RemoveUserAuthentication = 20411;
            public const int UpdateUserCostDetails = 20412;
            public const int RemoveUserCostDetails = 20413;
            public const int UpdateUSER_MSTR = 20414;
            public const int GetUserGroupDesc = 20415;
            public const int mFetchingUserGroupfailure = 20416;
            public const int UpdatePrimaryUserGroup = 20417;
            public const int UpdateUserGroup = 20418;
            public const int mGettingUpdateProjectTypeschemafailure = 20419;
            public const int mUserImageUpdationFailure = 20420;
            public const int OldUserNames = 20421;
            public const int mOldUserNamesFail = 20422;
            public const int sErrorDBManagerFailure = 20423;
            /// <summary>Error messages of the Masters module (Modules.eMaster).</summary>
            public enum Error
            {
                eGeneralException = 20242,
            }
            public const int ActivityMaster = 1;
            public const int BLOCK_MASTER_AUTOGEN_BLOCK_DATA_TYPE_MSG = 602;
            public const int BLOCK_MASTER_AUTOGEN_BLOCK_NUM_LENGTH_MSG = 603;
            public const int BLOCK_MASTER_BLOCK_CODE_REQ = 604;
            public const int BLOCK_MASTER_BLOCK_CODE_SAME_AS_WRENCH_CODE_ERROR = 605;
            public const int BLOCK_MASTER_BLOCK_DATA_TYPE_REQ = 606;
            public const int BLOCK_MASTER_BLOCK_DATE_FORMAT_REQ = 607;
            public const int BLOCK_MASTER_BLOCK_DESC_REQ = 608;
            public const int BLOCK_MASTER_BLOCK_LENGTH_MIN = 609;
            public const int BLOCK_MASTER_BLOCK_LOV_QUERY_MIN = 610;
            public const int BLOCK_MASTER_BLOCK_TYPE_REQ = 611;
            public const int BLOCK_MASTER_DEFAULT_VALUE_LENGTH = 612;
            public const int BLOCK_MASTER_DEFAULT_VALUE_NUMERIC = 613;
            public const int BLOCK_MASTER_MANUAL_BLOCK_ALPHANUM_LENGTH_MSG = 614;
            public const int DOC_MASTER = 15;
            public const int DOC_MASTER_DOC_REV_SERIES = 16;
            public const int DOC_MASTER_DOC_REV_SERIES_DTLS = 17;
            public const int DOC_POINTS_MASTER = 18;
            public const int DS_MASTER_DS_RESPONSE = 19;
            public const int MODULE_LOOKUP = 20;
            public const int REQ_PARAM_OBJ = 21;
            public const int VALIDATION_FAIL = 22;
            /// <summary>Access values as the callers name them; spellings of one name are aliases.</summary>
            public enum Access
            {
                ADD_MEETING_TYPE = 1,
            }
            /// <summary>Approvals values as the callers name them; spellings of one name are aliases.</summary>
            public enum Approvals
            {
            }
            /// <summary>CodeGeneration values as the callers name them; spellings of one name are aliases.</summary>
            public enum CodeGeneration
            {
                NO = 0,
            }
            /// <summary>CostCodeSecurity values as the callers name them; spellings of one name are aliases.</summary>
            public enum CostCodeSecurity
            {
                MANAGECOSTCODE = 1,
            }
            /// <summary>Dictionary groups the enums below.</summary>
            public static class Dictionary
            {
                /// <summary>Masters values as the callers name them; spellings of one name are aliases.</summary>
                public enum Masters
                {
                    ORIGIN = 1,
                }
            }
            /// <summary>Exceptions values as the callers name them; spellings of one name are aliases.</summary>
            public enum Exceptions
            {
                UNEXPECTED_EROR = 1,
            }
            /// <summary>Identifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum Identifiers
            {
                Activity = USER_ACTIVITY_ID,
                BLOCK_ID = 2,
                BLOCK_LOV_ID = 3,
                BLOCK_PREDEFINED_LOV = BLOCK_LOV_ID,
                CALENDAR_ID = 4,
                CalendarId = CALENDAR_ID,
                CUST_OBJ_TYP_CLS_LINKS = CUSTOM_OBJ_TYPE_CLASS_CHAR_LINK_ID,
                CustomChar = CUSTOM_CHAR_ID,
                CUSTOM_CHAR_CLASS = CUSTOM_CLASS_ID,
                CUSTOM_CHAR_ID = 8,
                CUSTOM_CLASS_ID = 9,
                CUSTOM_LOV_ID = 10,
                CUSTOM_LOV_MSTR = CUSTOM_LOV_ID,
                CUSTOM_OBJ_TYPE_CLASS_CHAR_LINK_ID = 12,
                DisabledUserID = USER_DISABLE_ID,
                DIST_LIST_ID = DISTRIBUTION_LIST_ID,
                DISTRIBUTION_LIST_ID = 15,
                EMAIL_TMPL_ID = 16,
                GROUP_CODE = 17,
                HOLIDAY_CALENDER = HOLIDAY_ID,
                HOLIDAY_ID = 19,
                MAS_OPERATION_LOG_ID = OPERATION_LOG_ID,
                MESSAGE_ID = 21,
                MessageToUsersId = MESSAGE_ID,
                M_MAIL_TMPL_ID = EMAIL_TMPL_ID,
                NEXT_CUSTOM_OBJ_LINK_ID = 24,
                NEXT_OPERATION_LOG_ID = 25,
                // The O_C_LINK_ID of a class link a new genealogy level takes over (CCustomProperties.GetCustomObjectTableName), the counter CCustomProperties.ManageCustomCharClassObjectLink draws as CUST_OBJ_TYP_CLS_LINKS.
                ObjectCustomPropertyID = CUSTOM_OBJ_TYPE_CLASS_CHAR_LINK_ID,
                OPERATION_LOG_ID = 27,
                SubActivity = SUB_ACTIVITY_ID,
                SUB_ACTIVITY_ID = USER_ACTIVITY_ID,
                TEMPLATE_DETAILS_OBJECT_TYPE_ID = 30,
                TEMPLATE_ID = 31,
                TEMPLATE_PROPERTY = TEMPLATE_PROPERTY_ID,
                TEMPLATE_PROPERTY_ID = 32,
                TRANSMITTAL_TYPE_ID = 33,
                TSHT_TASK_ID = 34,
                TYPE_ID = TRANSMITTAL_TYPE_ID,
                User = USER_LOGINS_ID,
                USER_ACTIVITY_ID = 37,
                UserAuthentication = USER_AUTHENTICATION_ID,
                USER_AUTHENTICATION_ID = 39,
                UserCost = USER_COST_ID,
                USER_COST_ID = 41,
                USER_DISABLE_ID = 42,
                USER_GROUP = GROUP_CODE,
                USER_LOGINS_ID = 44,
                VENDOR_REGISTER_INDEX = Vendor_Register_Index_ID,
                Vendor_Register_Index_ID = 46,
                WFIdNo = WORKFLOW_ID,
                WORKFLOW_ID = 48,
                WorkFlowTeam = WORKFLOW_TEAM_ID,
                WORKFLOW_TEAM_ID = 50,
                USER_AUTHENTICATION_MASTER = USER_AUTHENTICATION_ID,
                USER_COST_DETAILS = USER_COST_ID,
            }
            /// <summary>Keywords values as the callers name them; spellings of one name are aliases.</summary>
            public enum Keywords
            {
                WorkFlowTeam_Keyword = 107,
            }
            /// <summary>LogResources groups the enums below.</summary>
            public static class LogResources
            {
                /// <summary>Messages values as the callers name them; spellings of one name are aliases.</summary>
                public enum Messages
                {
                    MAIL_TEMPLATE_MASTER_DEFINITION = 1,
                }
            }
            /// <summary>LogTableType values as the callers name them; spellings of one name are aliases.</summary>
            public enum LogTableType
            {
                BLOCK_MASTER = 1,
                CALENDAR = 2,
            }
            /// <summary>MailCredit values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailCredit
            {
            }
            /// <summary>MailSubOperations values as the callers name them; spellings of one name are aliases.</summary>
            public enum MailSubOperations
            {
                Delete = 1,
                Edit = 2,
                ExternalUser = 3,
                PASSWORD_RESET = 4,
                ProcessReady = 5,
                ProcessReassigned = 6,
                ProcessSubmitted = 7,
            }
            /// <summary>MasterDataIdentifiers values as the callers name them; spellings of one name are aliases.</summary>
            public enum MasterDataIdentifiers
            {
                sqlQueryRiskConsequenceById = 1,
            }
            /// <summary>MasterIDs values as the callers name them; spellings of one name are aliases.</summary>
            public enum MasterIDs
            {
                BACKUP = 1,
                DASHBOARD_ACCESS = 2,
                WRENCH_RIGHTS = 3,
            }
            /// <summary>MasterItems values as the callers name them; spellings of one name are aliases.</summary>
            public enum MasterItems
            {
                AccountFieldType = 1,
                ASSO_PURPOSES = 2,
                BLOCK = 3,
                BUYER_REQUEST = 4,
                CUSTOM_CHAR_MSTR = 5,
                CUSTOM_CLASS_MSTR = 6,
                CUSTOM_OBJ_TYPE_CLASS_LINK = 7,
                DELIVERY_NOTE = 8,
                DIST_LIST_MSTR = 9,
                LIFE_CYCLE_STATUSES = 10,
                LINK_TYPES = 11,
                ObjectLinks = 12,
                ORDERS = 13,
                ORDER_TYPES = 14,
                PPH_HEADERS = 15,
                PRODUCTS = 16,
                PURCHASE_ORDER = 17,
                SALES_ORDER = 18,
                Settings = 19,
                SHEET_SIZE = 20,
                STYLES = 21,
                TASK_PRODUCT_GROUPS = 22,
                TASK_PRODUCT_GROUPS_MERCHANT = 23,
                USER = 24,
                User = USER,
                VendorTemplates = 25,
                WFRouting = 26,
                Masters = 27,
            }
            /// <summary>MasterMessageCodes values as the callers name them; spellings of one name are aliases.</summary>
            public enum MasterMessageCodes
            {
                ALREADYDELETED = 3111,
                ALREADYUSED = 2,
                NOTBUILTPROPERLY = 3,
                RECORDSNOTFOUND = 4,
            }
            /// <summary>MastersType values as the callers name them; spellings of one name are aliases.</summary>
            public enum MastersType
            {
                CHARQUALIFIER = 1,
            }
            /// <summary>ModificationOperation values as the callers name them; spellings of one name are aliases.</summary>
            public enum ModificationOperation
            {
                ALWAYS = 3,
                ON_ADD = 2,
            }
            /// <summary>MsgIds values as the callers name them; spellings of one name are aliases.</summary>
            public enum MsgIds
            {
                ExceptionOccured = 1,
                ObjectPassedIsNull = 2,
            }
            /// <summary>Notifications values as the callers name them; spellings of one name are aliases.</summary>
            public enum Notifications
            {
            }
            /// <summary>NotificationType values as the callers name them; spellings of one name are aliases.</summary>
            public enum NotificationType
            {
                Email = 1,
            }
            /// <summary>Object values as the callers name them; spellings of one name are aliases.</summary>
            public enum Object
            {
                UserGroup = 52, // CMaster.CreateUserGroupMaster publishes a folder to a group under it: PersonalFoldePublish reads PersonalFolderNodeType.Groups
            }
            /// <summary>ObjectsOfOpLog values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectsOfOpLog
            {
                RiskConsequenceMaster = 1,
            }
            /// <summary>ObjectTypes values as the callers name them; spellings of one name are aliases.</summary>
            public enum ObjectTypes
            {
                ASSET_CATEGORY = 1,
                BL_WRKPKG_HD = 2,
            }
            /// <summary>Operation values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operation
            {
                ADD = 1,
            }
            /// <summary>Operations values as the callers name them; spellings of one name are aliases.</summary>
            public enum Operations
            {
                ADD = 1,
                Add = ADD,
                CostCodeEdit = 2,
                CostCodeRemove = 3,
                CREATE = ADD,
                Create = CREATE,
                __Create = CREATE,
                CREATED = 5,
                Created = CREATED,
                CUSTOM_PROPERTIES = 6,
                DELETE = REMOVE,
                Delete = DELETE,
                DELETED = 8,
                Deleted = DELETED,
                Disable = 9,
                DISTRIBUTION_LIST_MASTERS = 10,
                eCreate = 11,
                eDelete = 12,
                EDIT = 13,
                Edit = EDIT,
                EDITED = 14,
                EditMeeting = 15,
                eDLRemove = 16,
                eUpdate = 17,
                INSERT = ADD, // the add that CRiskManagement passes to AuditChangeMangeLog, which reads it as Add
                Insert = INSERT,
                MasterPWDReset = 19,
                MEETING_TYPE = 20,
                MODIFY = UPDATE, // a row changed (the workflow design update's spelling of the UPDATE the origins compare)
                Modify = MODIFY,
                ModifyCustomCharMaster = 22,
                NEW = None, // a new mail template of a type (CreateTypeMaster writes what ValidateCreateTypeMaster checks as 0) and a creation logged, as CMaster.CreateMeetingType logs one with None
                New = NEW,
                None = 0,
                Obsolete = 24,
                Operation_Create = 25,
                PasswordReset = 26,
                __Publish_User_Group = 27,
                RELEASE = 28,
                REMOVE = 3,
                Remove = REMOVE,
                Removed = 30,
                RemoveUser = 31,
                RFI_TYPE_ID = REMOVE,
                UPDATE = 2,
                Update = UPDATE,
                Updated = 34,
                UPDATEOPERATION = 35,
                User = 36,
                USER_SETTINGS_UPDATE = 37,
                WorkFlowDesign = 38,
            }
            /// <summary>OptionsFunctions values as the callers name them; spellings of one name are aliases.</summary>
            public enum OptionsFunctions
            {
                AllocationFunctions = 1,
            }
            /// <summary>OUUserGroupRights values as the callers name them; spellings of one name are aliases.</summary>
            public enum OUUserGroupRights
            {
                GROUP_RIGHT_ID = 1,
            }
            /// <summary>PasswordType values as the callers name them; spellings of one name are aliases.</summary>
            public enum PasswordType
            {
                New = 1,
                StampDigitPassword = 2,
            }
            /// <summary>ProductGroupOrigin values as the callers name them; spellings of one name are aliases.</summary>
            public enum ProductGroupOrigin
            {
                CUSTOMER = 1,
                FINANCIAL = 2,
                SALES = 3,
                SUPPLIER = 4,
            }
            /// <summary>Queries values as the callers name them; spellings of one name are aliases.</summary>
            public enum Queries
            {
                GetMasterDetailsById = 80,
                GetMasterPropertyById = 79,
            }
            /// <summary>RiskConsequenceType values as the callers name them; spellings of one name are aliases.</summary>
            public enum RiskConsequenceType
            {
                QualTive = 1,
            }
            /// <summary>RuleCode values as the callers name them; spellings of one name are aliases.</summary>
            public enum RuleCode
            {
                ERR_PARAMETER_NULL = 1,
            }
            /// <summary>Security values as the callers name them; spellings of one name are aliases.</summary>
            public enum Security
            {
                Access = 1,
                ACCESS = Access,
                ADD = CREATE,
                Add = ADD,
                ADD_CHARACTERISTICS_VALUES = 3,
                ADD_NEW = CREATE,
                ADD_UPDATE_CONTROL_SETTINGS = 5,
                Admin = 6,
                ALL_OPERATIONS = 7,
                AllowDelete = DELETE,
                AllowView = VIEW,
                APPLICATIONS = 10,
                APPLICATIONS_DISTRIBUTION_LIST_MASTER = 11,
                BLOCK_MASTER_INST = 12,
                BLOCK_MASTER_UPDT = 13,
                C = CREATE,
                Calendar = 15,
                CheckModify = 16,
                CREATE = 17,
                Create = CREATE,
                CREATE_NUMBER_TEMPLATE = 18,
                CreateRiskConsequence = 19,
                CUSTOMER_PRODUCT_GROUP = 20,
                CustomPropertyTemplate = 21,
                D = DELETE,
                DEL = 23,
                DELETE = 24,
                Delete = DELETE,
                DoctorEntry = 25,
                EDIT = 26,
                Edit = EDIT,
                EditRemove = 27,
                EDIT_RIGHT = 28,
                FacilityEntry = 29,
                Fetch = VIEW,
                FINANCE_PRODUCT_GROUP = 31,
                FORMS__OPERATE__CUSTOM_PROPERTIES = VIEW,
                Granted = 33,
                IsWrite = EDIT,
                Manage = 35,
                ManageBusinessProcessTemplate = 36,
                MANAGE_Create = CREATE,
                MANAGE_CUSTOM_PROP = 38,
                ManageReportTemplate = 39,
                MasterData = 40,
                Master_Maint = 41,
                Modify = EDIT,
                NEW = 43,
                NONE = 0,
                None = NONE,
                NULL = 44,
                OriginDetails = 45,
                OriginEntry = 46,
                Others_Delete = DELETE,
                PERMISSION_VIEW = VIEW,
                PKSEC_ADMIN_MASTER_APPROVER = 49,
                PKSEC_ADMIN_MASTER_INTERNAL = 50,
                PKSEC_ADMIN_MASTER_VENDOR = 51,
                PRODUCT = 52,
                R = READ,
                READ = VIEW,
                Read = READ,
                Remove = DELETE,
                REMOVE_TASK_ENABLED = 56,
                RevisionSeries_Create = 57,
                // The revise right of an object type (CAN_REVISE), which ReviseWBS checks.
                Revise = 77,
                RunWild = 58,
                SALES_PRODUCT_GROUP = 59,
                SEC_CREATECALENDAR = 60,
                SEC_ORG_ADMIN_SECURITY_MAINTENANCE_USER = 61,
                STS_VIEW = 62,
                STYLE = 63,
                SUPPLIER_PRODUCT_GROUP = 64,
                SYSTEM = 65,
                SYSTEM_CONTROL = 74,
                U = UPDATE,
                UPDATE = EDIT,
                Update = UPDATE,
                User = 68,
                USER_TYPE_ALL = 69,
                VIEW = 70,
                View_Access = 71,
                W = 72,
                // The write right (RemoveLOV's check), as IsWrite: the Edit right of an object type (CAN_EDIT).
                WRITE = EDIT,
                CREATE_USER = 75,
                SecurityObject = 20156,
                Permission = 20157,
                FinancialCodes = 76,
                All = ALL_OPERATIONS,
                ReadOnly = VIEW,
                CreateChangeRequest = 78,
                CreateChangeOrder = 79,
                ApproveRejectChangeOrder = 80,
                // The copy right of an object type (CAN_COPY), which PersonalFolderCopy checks as CanCopyPersonalFolder.
                Copy = 81,
                // The approve right of an object type (CAN_COMPLETE, SecurityTypes.Approve), which a time log's approval and rejection check as ApproveOwnRights.
                Approve = 84,
                // The release right of an object type (CAN_RELEASE), which a transmittal's release checks (RELEASE, RELEASE_PUBLIC).
                Release = 82,
                // The submit, publish and budget-edit rights of an object type (CAN_SUBMIT, CAN_PUBLISH, CAN_EDIT_CST_BUDGET), which a package's
                // and a submittal's submit (Submit, SUBMIT_SUBMITTAL), a prequalification's publish (PUBLISH) and a budget's payment terms (BUDGET_EDIT) check.
                Submit = 85,
                Publish = 86,
                EditBudget = 87,
            }
            /// <summary>Seed values as the callers name them; spellings of one name are aliases.</summary>
            public enum Seed
            {
                TM_GUEST_USER_GROUPS = 30088,
            }
            /// <summary>Sql values as the callers name them; spellings of one name are aliases.</summary>
            public enum Sql
            {
                M_MAIL_TMPL_HDR_DELS = 1,
                M_MAIL_TMPL_HDR_UPDATE = 2,
                M_MAIL_TMPL_PROPERTY_SELECT = 3,
                M_MAIL_TMPL_PROPS_SETUP_DELETE = 4,
                M_MAIL_TMPL_PROPS_SETUP_DELS = 5,
                M_MAIL_TMPL_PROPS_SETUP_UPDATE = 6,
            }
            /// <summary>SQL values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQL
            {
                CHECK_WF_TEAM_EXISTS_BY_ID = 30082,
                REMOVE_PPS_LEVEL_BY_WF_TEAM_ID = 30083,
                REMOVE_WBS_CONFIGURATIONS_BY_WF_TEAM_ID = 30084,
                REMOVE_WBS_CONSOLIDATED_ATTRIBUTES_BY_WF_TEAM_ID = 4,
                REMOVE_WBS_USER_VISIBILITY_BY_WF_TEAM_ID = 5,
                REMOVE_WF_ACTION_BTNS_BY_WF_TEAM_ID = 28,
                REMOVE_WF_FIELD_DETAILS_AND_USERS_BY_WF_TEAM_ID = 29,
                REMOVE_WF_OPTIONS_BY_WF_TEAM_ID = 8,
                REMOVE_WF_PANELS_BY_WF_TEAM_ID = 9,
                REMOVE_WF_SCHEDULER_BY_WF_TEAM_ID = 30,
                REMOVE_WF_SETTINGS_BY_WF_TEAM_ID = 11,
                REMOVE_WF_TEAM_BY_WF_TEAM_ID = 30085,
                REMOVE_WF_TEAM_EMAIL_RECEPIENTS_BY_WF_TEAM_ID = 13,
                REMOVE_WF_TEAM_EMAIL_RECEPIENTS_MAIN_BY_WF_TEAM_ID = 14,
                REMOVE_WF_TEAM_MEMBERS_PANEL_ACTIONS_BY_WF_TEAM_ID = 30086,
                REMOVE_WF_TEAM_MEMBERS_WORK_ASSIGNEES_BY_WF_TEAM_ID = 30087,
                REMOVE_WORKFLOW_VIEW_USERS_BY_WF_TEAM_ID = 17,
                UPDATE_FLD_WF_TEAM_MST_BY_ID = 18,
            }
            /// <summary>SQLMaster values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLMaster
            {
                DELETE_RISK_NOTIFY = 1,
                RISK_ACTION_ACTIVE_NOTIFIES = 2,
                USER_TO_NOTIFY = 9,
            }
            /// <summary>SQLQueries values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLQueries
            {
                DELETE_UNGUIDED_WORKFLOW_STAGE = 1,
                GET_WF_DESIGN_LINK_DET = 2,
                GET_WF_DESIGN_MST = 3,
                GET_WF_DESIGN_STAGE_DET = 4,
                GET_WORKFLOW_STAGE_SIZE_BY_ID = 5,
                LIST_UNGUIDED_WORKFLOW_STAGES = 6,
                LIST_WF_DESIGN = 7,
                REMOVE_WF_TEAM_LINK_DET_BY_STAGE = 8,
                REMOVE_WF_WOW_STAGE_RULE_DET_BY_STAGE = 9,
                REMOVE_WF_WOW_USER_RULE_DET_BY_STAGE = 10,
                UPDATE_PROCESS_OR_STAGE = 11,
                UPDATE_UNGUIDED_WORKFLOW_STAGE = 12,
            }
            /// <summary>SQLs values as the callers name them; spellings of one name are aliases.</summary>
            public enum SQLs
            {
                Masters_DistributionList_Fetch = 1,
                Masters_DLMaster_RemoveandDelete = 2,
                Masters_DLMaster_RemoveCriteria = 3,
                Masters_DLMaster_RemoveUserMapDrive = 4,
                Masters_GetDocCorrTypeDetails = 5,
                Masters_GetMeetingTypeDetails = 6,
                Masters_GetMeetingTypeList = 7,
                Masters_RemoveMeetingType_DELETE_MEETING_TYPE = 8,
            }
            /// <summary>TableData values as the callers name them; spellings of one name are aliases.</summary>
            public enum TableData
            {
                MASTER = 1,
            }
            /// <summary>TemplateCategories values as the callers name them; spellings of one name are aliases.</summary>
            public enum TemplateCategories
            {
                Bizprocess = 1,
                Report = 2,
            }
            /// <summary>TypeMaster values as the callers name them; spellings of one name are aliases.</summary>
            public enum TypeMaster
            {
                Create = 1,
            }
            /// <summary>UDCLOVType values as the callers name them; spellings of one name are aliases.</summary>
            public enum UDCLOVType
            {
                LOCAL = 1,
                RADIO = 2,
                REFERENCE = 3,
            }
            /// <summary>WFTeamMaster groups the enums below.</summary>
            public static class WFTeamMaster
            {
                /// <summary>AvailableStatuses values as the callers name them; spellings of one name are aliases.</summary>
                public enum AvailableStatuses
                {
                    Active = 1,
                    Deleted = 2,
                }
            }
            /// <summary>WorkFlowTeamMasterMessage values as the callers name them; spellings of one name are aliases.</summary>
            public enum WorkFlowTeamMasterMessage
            {
                IS_WF_TEAM_ALREADY_RELEASED = 15,
                WFTEAM_ASSOCIATED = 3110,
                WF_TEAM_ERROR = 3,
                WFTEAM_HAS_BEEN_ALREADY_REMOVED = 4,
            }
            /// <summary>DL_KeyFields (distribution list columns) values as the callers name them; spellings of one name are aliases.</summary>
            public enum DL_KeyFields
            {
                DIST_LIST_ID = 1,
                DIST_LIST_CODE = 2,
                DIST_LIST_DESC = 3,
                LOGIN_NAME = 4,
                USER_ID = 5,
                USER_TYPE = 6,
                GROUP_CODE = 7,
            }
            /// <summary>DL_Keys (distribution list log table types) values as the callers name them; spellings of one name are aliases.</summary>
            public enum DL_Keys
            {
                DIST_LIST = 1,
            }
            /// <summary>DocMaster groups the securable items and bank numbers of the document masters.</summary>
            public static class DocMaster
            {
                /// <summary>SecurableItems values as the callers name them; spellings of one name are aliases.</summary>
                public enum SecurableItems
                {
                    NEW_SEQUENCE_INTERNAL_DOC = 1,
                    NEW_SEQUENCE_SUBCONTRACTOR_DOCUMENT = 2,
                    NEW_SEQUENCE_MAIN_CONTRACTOR_DOCUMENT = 3,
                    NEW_SEQUENCE_OTHER_ORIGIN_DOC = 4,
                }
                /// <summary>OriginMaster message numbers values as the callers name them; spellings of one name are aliases.</summary>
                public enum OriginMaster
                {
                    CODE_ALREADY_EXISTS = 30081,
                }
                /// <summary>CheckPointMaster bank numbers values as the callers name them; spellings of one name are aliases.</summary>
                public enum CheckPointMaster
                {
                    CHECK_IF_ALREADY_EXISTS = 1,
                    SELECT_CHECK_POINT = 2,
                }
            }
            /// <summary>Master ids (operation areas) that LogOperation writes: the ids the other callers log these masters under.</summary>
            public static class OP_AREA
            {
                /// <summary>Distribution lists (logged as 86 on create and update).</summary>
                public const int DL = 86;
                /// <summary>Type masters (logged as Modules.TypeMaster on edit).</summary>
                public const int TYPE = (int)MastersBase.Modules.TypeMaster;
            }
        }
    }
}
