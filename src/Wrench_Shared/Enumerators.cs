namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMasters.2.cs, CProjects.23.cs.
    /// </summary>
    public static class Enumerators
    {
        public static class DBManager
        {
            public static class DBOperators
            {
                public const string Equal = "Equal"; // REVIEW
            }
            public static class DataTypes
            {
                public const string Date = "DATE";
                public const string Number = "Number"; // REVIEW
                public const string String = "String"; // REVIEW
            }
        }
        public static class DefectManagement
        {
            public const string DefectType = "DEFECT_TYPE";
        }
        public static class DiagnosisTrigger
        {
            public const string Entry = "Entry"; // REVIEW
            public const string Exit = "Exit"; // REVIEW
        }
        public enum ExceptionTypes
        {
            DOMAIN = 1,
        }
        public static class Masters
        {
            public static class Operations
            {
                public const string Created = "Created"; // REVIEW
            }
            public static class Security
            {
                public const string Granted = "Granted"; // REVIEW
            }
        }
        public static class MessageType
        {
            public const string Error = "ERROR";
        }
        public static class Modules
        {
            public const string DefectManagement = "DefectManagement"; // REVIEW
            public const string Masters = "Masters"; // REVIEW
        }
        public static class Objects
        {
            public const string Masters = "Masters"; // REVIEW
        }
        public static class ReturnCode
        {
            public const string Failure = "FAILURE";
            public const string Success = "Success"; // REVIEW
        }
        public static class SecurityAccess
        {
            public const string Granted = "Granted"; // REVIEW
        }
        public static class TimeAccuracy
        {
            public const string MilliSeconds = "MilliSeconds"; // REVIEW
        }
    }
}
