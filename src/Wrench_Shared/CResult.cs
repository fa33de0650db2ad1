namespace Wrench_Shared
{
    /// <summary>
    /// A result the BOQ validations fill (CBillOfQuantity.16.cs), and the process statuses and query numbers CUtility.GetProcessReturnValue.cs reads.
    /// </summary>
    public class CResult
    {
        public static class ProcessStatus
        {
            public const string FAILURE = "FAILURE";
            public const string PENDING = "PENDING";
            public const string RESUBMISSION_REQUIRED = "RESUBMISSION_REQUIRED";
            public const string SUCCESS = "SUCCESS";
        }
        public static class SQLIndex
        {
            public const int GET_ORIGIN_TYPE = 30020;
            public const int NEW_UPDATE_EMAIL_CONFIG_EMP = 2;
            public const int NEW_UPDATE_FULL_NAME_EMP = 3;
            public const int NEW_UPDATE_USERNAME_EMP_DP = 4;
        }
    }
}
