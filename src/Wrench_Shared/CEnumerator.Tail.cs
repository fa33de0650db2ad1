using System;

namespace Wrench_Shared
{
    public partial class CEnumerator : CEnumeratorBase
    {
        /// <summary>TableColumnNames (column names of the rule set tables) values as the callers name them; spellings of one name are aliases.</summary>
        public enum TableColumnNames
        {
            RULE_SET_ID = 1,
            RULE_SET_NAME = 2,
            RULE_SET_TYPE = 3,
            PROGRESS_VALUE_TYPE = 4,
            RULE_ID = 5,
        }
        /// <summary>Special characters the callers splice around SQL texts.</summary>
        public static class SpecialChar
        {
            public const string NCS_SINGLE_QUOTES = "'";
        }
        /// <summary>FilterType: the order (level) a message is filed under; Main is the main level (1).</summary>
        public static class FilterType
        {
            public const int Main = 1;
        }
        /// <summary>UIViewPerm: table and column names of the UI view permission inputs.</summary>
        public static class UIViewPerm
        {
            public const string INPUT_MAIN = "INPUT_MAIN";
            public const string INPUT_LINK_DTL = "INPUT_LINK_DTL";
            public const string INPUT_VIEW_DTL = "INPUT_VIEW_DTL";
            public const string PROCESS_ID = "PROCESS_ID";
            public const string GENO_KEY = "GENO_KEY";
        }
        /// <summary>AuthenticationTypes (AUTHENTICATION_TYPE of an OTP) values as the callers name them; spellings of one name are aliases.</summary>
        public enum AuthenticationTypes
        {
            LOGIN = 1,
        }
        /// <summary>UIViews: column names of the custom UI views.</summary>
        public static class UIViews
        {
            public const string CUST_UI_VIEW_ID = "CUST_UI_VIEW_ID";
            public const string CUST_UI_VIEW_LINK_ID = "CUST_UI_VIEW_LINK_ID";
            public const string CUST_UI_VIEW_NAME = "CUST_UI_VIEW_NAME";
            public const string OBJECT_TYPE = "OBJECT_TYPE";
            public const string SYSTEM_VIEW = "SYSTEM_VIEW";
        }
        /// <summary>DataBaseOperation (the operation logged on a row) values as the callers name them; spellings of one name are aliases.</summary>
        public enum DataBaseOperation
        {
            // ManageJMS writes the sheet and item operations ValidateManageJMS reads as Operation's ADD, EDIT and DELETE: one number each.
            Add = Operation.ADD,
            Edit = Operation.EDIT,
            Delete = Operation.DELETE,
        }
        /// <summary>DocumentsCL (input columns of a document link) values as the callers name them; spellings of one name are aliases.</summary>
        public enum DocumentsCL
        {
            PROCESS_ID = 1,
            LINK_ID = 2,
        }
    }

    /// <summary>
    /// Nested types the callers reach only as CEnumerator.X. They are declared in this base class because
    /// `using static Wrench_Shared.CEnumerator` imports only the types declared in CEnumerator itself: so
    /// where a file imports CEnumerator and names a DataContract or System type of the same name
    /// (ProcessResponse, SQL, PersonalFolder, DataTypes ...), the name means that type, and CEnumerator.X
    /// still means the enumeration.
    /// </summary>
    public partial class CEnumeratorBase
    {
        /// <summary>Base of CEnumerator.Masters: its Modules (securable master items) are reached only as Masters.Modules.X,
        /// so a file with `using static CEnumerator.Masters` still means CEnumerator.Modules by Modules.</summary>
        public class MastersBase
        {
            /// <summary>Modules values as the callers name them; spellings of one name are aliases.</summary>
            public enum Modules
            {
                Api_GetData = 3,
                Api_Values = 4,
                Baton = 5,
                BIZLOGIC = 6,
                COMMON = 7,
                Common = COMMON,
                COST_CODE = 8,
                CustomCharacteristics = 1,
                eBizLogicMaster = 9,
                eBizLogicUtilities = 10,
                LOVBL = 11,
                MASTERS = 12,
                Masters = MASTERS,
                NGENBL = 13,
                NumberGenerator = 14,
                SECURITYBL = 15,
                SE_MASTERS = 16,
                SE_MESSAGES = 17,
                SE_RISK = 18,
                TenderStage = 19,
                TypeMaster = 2,
                VENDOR_MANAGEMENT = 20,
            }
            /// <summary>Masters (securable master items) values as the callers name them; spellings of one name are aliases.</summary>
            public enum Masters
            {
                DOC_ORIGIN = 1,
                CHECK_POINT_MASTER = 2,
                REV_SERIES_DETAILS_MASTER = 3,
                REV_SERIES_MASTER = 4,
                SCORE_MASTER = 5,
            }
        }

        /// <summary>Base of CEnumerator.Mail: holds the Mail message numbers (Mail.Mail.X), which cannot be declared in Mail itself.</summary>
        public class MailBase
        {
        /// <summary>Mail message numbers values as the callers name them; spellings of one name are aliases.</summary>
        public enum Mail
        {
            MailCountError = 1,
        }
        }

        /// <summary>AASQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum AASQL
        {
            GetNextId = 1,
            UserExistence = 2,
            GetDomainPassword = 3,
        }
        /// <summary>UserSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum UserSQL
        {
            GetLoginExpiryTime = 1,
        }
        /// <summary>TransportModeFiles values as the callers name them; spellings of one name are aliases.</summary>
        public enum TransportModeFiles
        {
            HTTP = 1,
            Client = 2,
        }
        /// <summary>ProjectsSQL values as the callers name them; spellings of one name are aliases.</summary>
        public enum ProjectsSQL
        {
            GetOrderDefects = 1,
        }
        /// <summary>ObjectSecuritySQLIds values as the callers name them; spellings of one name are aliases.</summary>
        public enum ObjectSecuritySQLIds
        {
            GET_PROJECT_SECURITY_QRY = 1,
            GET_DOCINFO_ALL_ORDER_SECURITY_QRY = 2,
            GET_MOD_CAN_VIEW_PROJ_INDEP = 3,
            GET_MOD_CAN_VIEW = 4,
        }
        /// <summary>MailExternalType values as the callers name them; spellings of one name are aliases.</summary>
        public enum MailExternalType
        {
            MAIL_IN_FORMAL_SIGNOFF = 1,
        }
        /// <summary>DataColumn values as the callers name them; spellings of one name are aliases.</summary>
        public enum DataColumn
        {
            GPS_LOCATION = 1,
            GPS_LATITUDE = 2,
            GPS_LONGITUDE = 3,
            GPS_ALTITUDE = 4,
            FILE_ID = 5,
            PURPOSE_ID = 6,
            REMARKS = 7,
            LAST_EDITED_BY = 8,
            LAST_EDITED_ON = 9,
            RELATED_FILE_ID = 10,
            TASK_STATUS = 11,
            PLANNED_PERCENT = 12,
            FORECAST_PERCENT = 13,
            PERCENT_COMPLETED = 14,
            FORECAST_START_DATE = 15,
            ACT_START_DATE = 16,
            PLAN_START_DATE = 17,
            IS_DELAYED = 18,
            DELAY_REASON = 19,
            NEW_BUDGETED_DURATION = 20,
            NEW_PLAN_START_DATE = 21,
            NEW_PLAN_FINISH_DATE = 22,
            WARNING = 23,
            TASK_ID = 24,
            PROCESS_ID = 25,
            WBS_ID = 26,
            PROPERTY_ID = 27,
            OPERATOR = 28,
            PROPERTY_VALUE = 29,
            CONDITION1 = 30,
            CONDITION2 = 31,
            CONDITION3 = 32,
            PROPERTY_TYPE = 33,
            SL_NO = 34,
            RANGE_ID = 35,
            PROPERTY_KEY_VALUE = 36,
        }
        /// <summary>eMsgId_13 values as the callers name them; spellings of one name are aliases.</summary>
        public enum eMsgId_13
        {
            AbnormalError = 1,
            NoData = 2,
            InvalidInputXml = 3,
        }
        /// <summary>Wbs_Purpose values as the callers name them; spellings of one name are aliases.</summary>
        public enum Wbs_Purpose
        {
            EXCEPTION_ASSESSMENT = 1,
        }
        /// <summary>WJWPStatus values as the callers name them; spellings of one name are aliases. Obsoleted is a task STATUS that
        /// nothing here writes: 1 is the status of a scheduled and baselined task (CWorkBreakdownStructure.WBSScheduleAndBaseline, .PasteTask), 0 a new one, 4 a finished one.</summary>
        public enum WJWPStatus
        {
            Obsoleted = -9,
        }
        /// <summary>CCost values as the callers name them; spellings of one name are aliases.</summary>
        public enum CCost
        {
            GetChangeOrderDetails = 1,
        }
        /// <summary>PropertyTypes values as the callers name them; spellings of one name are aliases.</summary>
        public enum PropertyTypes
        {
            SEARCH = 1,
            CUSTOM = 2,
        }
        /// <summary>PreQualificationStatus values as the callers name them; spellings of one name are aliases.</summary>
        public enum PreQualificationStatus
        {
            Active = 1,
        }
        /// <summary>TenderAction values as the callers name them; spellings of one name are aliases.</summary>
        public enum TenderAction
        {
            GET_INVITATION_RESPONSES = 1,
        }
        /// <summary>Base of CEnumerator.SQLBank: holds SQLBank.SQLBank (its WQSQ bank numbers), which cannot be declared in SQLBank itself.</summary>
        public class SQLBankBase
        {
            /// <summary>SQLBank groups the work order SQL bank numbers.</summary>
            public static class SQLBank
            {
                /// <summary>WQSQ (SQL bank numbers of WBSDetails) values as the callers name them.</summary>
                public enum WQSQ
                {
                    PARENT_WO_GET_COMPLETED_CHILD_INPROGRESS_NOT_IN_ACC_REJECT = 1,
                    COMPLETETASK_CHILDTASK_STARTED = 2,
                }
            }
        }

        /// <summary>CMessages (message bank numbers of the document module) values as the callers name them.</summary>
        public enum CMessages
        {
            eBadParametersPassed = 1,
            eLaunchDocumentPermissionFail = 2,
            eDocOperationPermissionFail = 3,
            eDocumentRequestCheckoutNotApplicable = 4,
            eDocumentRequestCompleteTransmittalNotApplicable = 5,
            eDocumentCheckinCompleteTransmittalNotApplicable = 6,
            eDocIDNOTFOUND = 7,
            eConfidentialProjectAccessDenied = 8,
            eDocumentDocumentListRemoveFailed = 9,
            eDocumentProjectListRemoveFailed = 10,
        }
    }
}
