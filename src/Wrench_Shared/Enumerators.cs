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
                public const string Equal = "Equal";
            }
            public static class DataTypes
            {
                public const string Date = "DATE";
                public const string Number = "Number";
                public const string String = "String";
            }
        }
        public static class DefectManagement
        {
            public const string DefectType = "DEFECT_TYPE";
        }
        public static class DiagnosisTrigger
        {
            public const string Entry = "Entry";
            public const string Exit = "Exit";
        }
        public enum ExceptionTypes
        {
            DOMAIN = 1,
        }
        public static class Masters
        {
            public static class Operations
            {
                public const string Created = "Created";
            }
            public static class Security
            {
                public const string Granted = "Granted";
            }
        }
        public static class MessageType
        {
            public const string Error = "ERROR";
        }
        public static class Modules
        {
            public const string DefectManagement = "DefectManagement";
            public const string Masters = "Masters";
        }
        public static class Objects
        {
            public const string Masters = "Masters";
        }
        public static class ReturnCode
        {
            public const string Failure = "FAILURE";
            public const string Success = "Success";
        }
        public static class SecurityAccess
        {
            public const string Granted = "Granted";
        }
        public static class TimeAccuracy
        {
            public const string MilliSeconds = "MilliSeconds";
        }
    }
}
