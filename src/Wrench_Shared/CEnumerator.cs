using System.ComponentModel;

namespace Wrench_Shared
{
    public class CEnumerator
    {
        /// <summary>
        /// Marks whether a diagnosis call opens or closes a gateway method; each method sends Start
        /// in try and End in finally.
        /// </summary>
        public enum DiagnosisTrigger
        {
            Start = 0,
            End = 1
        }
        public enum MainController
        {
            Running = 0,
            Stopped = 1
        }

        public enum MessageType
        {
            Error = 0,
            Information = 1,
            Warning = 2,
            Status = 3,
            Question = 4
        }

        /// <summary>
        /// The gateway logs with Master or MasterService; values jump from 12 to 21, so new members
        /// need explicit numbers.
        /// </summary>
        public enum Modules
        {
            Unknown = 0,
            SignIn = 1,
            Register = 2,
            Access = 3,
            Admin = 4,
            Config = 5,
            Alert = 6,
            Remote = 7,
            Blaster = 8,
            Scheduler = 9,
            Track = 10,
            Setup = 11,
            FMS = 12,
            Reserved21 = 21,
            Reserved22 = 22,
            Registry = 23,
            Master = 24,
            Transaction = 25,
            CU = 26,
            EA = 27,
            Reports = 28,
            MessageBank = 29,
            SOService = 30,
            Measurement = 31,
            BL_Transactions = 32,
            TransIPVO = 33,
            FinanceService = 34,
            MasterService = 35,
            WrenchService = 36,
            DA = 37,
            EAM = 38,
            GetBaseValue = 39,
            UploadService = 40,
            SMM = 41,
            Raltadex = 42,
            IoT = 43
        }

        public enum SubModules
        {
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
            Upload = 24
        }
        /// <summary>
        /// Only members with a Description attribute have display text; the last three have none,
        /// so any lookup by description must handle that.
        /// </summary>
        public enum TransactionTypes
        {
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
            ChequeReceived = 11,
            ChequeIssued = 12,
            MacReady = 13
        }

        /// <summary>
        /// The gateways only compare against Failure and Success; ObjectNull and Exception are
        /// negative, like Failure, so a test for less than one catches all three.
        /// </summary>
        public enum ReturnCode
        {
            ObjectNull = -98,
            Exception = -99,
            Failure = -1,
            Success = 1,
        }
    }
}
