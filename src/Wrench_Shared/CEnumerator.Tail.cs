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
            Add = 1,
            Edit = 2,
            Delete = 3,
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
