/*
 * Groups enums shared across modules inside the partial CEnumerator class: a controller run state,
 * sub-module codes, and transaction types with display descriptions. Each member has a fixed
 * integer value, so values can be stored or compared as numbers.
 */
using System.ComponentModel;

namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>
        /// Running is 0, so an unset MainController value reads as Running.
        /// </summary>
        public enum MainController
        {
            Running = 0,
            Stopped = 1
        }

        /// <summary>Sub-module of a module, checked with it by ManageLogin; None = -1.</summary>
        public enum SubModules
        {
            /// <summary>
            /// Three names are aliases sharing a value: NONE with None (-1), All with ALL (120),
            /// and Unknown with UnKnown (0). Enum.ToString on such a value may give either name, so
            /// compare by value.
            /// </summary>
            None = -1,
            Login = 1,
            ForgotPassword = 2,
            ResetPassword = 3,
            Authenticate = 4,
            RegisterRequest = 5,
            RegisterRequestCU = 6,
            Authorization = 7,
            ModuleAccess = 8,
            ApprovalWorkflow = 9,
            Registry = 10,
            Email = 11,
            Encryption = 12,
            Logger = 13,
            Assert = 14,
            Scheduler = 15,
            Tracking = 16,
            DataBase = 17,
            MsgManager = 18,
            ThirdParty = 19,
            TIPV = 20,
            TransCUEA = 21,
            DocumentUpload = 22,
            WebDataEntry = 23,
            Upload = 24,
            /// <summary>
            /// The codes jump from 24 to 100, and the block from 100 to 122 is listed by name, not
            /// by value. A new member needs a value that is unused in both ranges.
            /// </summary>
            AddPart = 119,
            ALL = 120,
            All = ALL,
            ANY = 121,
            DM = 100,
            GetFileDetails = 101,
            GetTaggedUsers = 102,
            IM = 103,
            MeetingAttendanceSheet = 104,
            MIMEType = 105,
            Minutes = 106,
            NCR = 107,
            NONE = None,
            Preview = 108,
            RADIAR_DIAGNOSTIC_MODEL = 122,
            ResourceBudgetedValidation = 109,
            ResourceGroupBudgetValidation = 110,
            RM_ASPECT = 111,
            RM_EFFECT = 112,
            RM_IMPACT = 113,
            Server = 114,
            UnKnown = 0,
            Unknown = UnKnown,
            UnretrievableSubModule = 115,
            UpdateFileThumbnailIndex = 116,
            ValidateBudgetedByResource = 117,
            WrongImageType = 118,
        }
        public enum TransactionTypes
        {
            /// <summary>
            /// Unknown is 0, the default value of this enum.
            /// </summary>
            [Description("Unknown")]
            Unknown = 0,
            [Description("Inward Payment")]
            InwardPayment = 1,
            [Description("Work")]
            Work = 2,
            [Description("Material")]
            Material = 3,
            [Description("Material Return")]
            MaterialReturn = 4,
            [Description("Material Issue")]
            MaterialIssue = 5,
            [Description("Equipment Issue")]
            EquipmentIssue = 6,
            [Description("Equipment Return")]
            EquipmentReturn = 7,
            [Description("Tools Issue")]
            ToolsIssue = 8,
            [Description("Tools Return")]
            ToolsReturn = 9,
            [Description("Budget Commit")]
            BudgetCommit = 10,
            /// <summary>
            /// ChequeReceived, ChequeIssued and MacReady carry no Description attribute, so a
            /// lookup of that attribute finds none for them.
            /// </summary>
            ChequeReceived = 11,
            ChequeIssued = 12,
            MacReady = 13
        }
    }
}
