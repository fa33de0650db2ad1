namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CSecurity.ValidateCreatePropertySecurityUserWise.cs.
    /// </summary>
    public static class GlobalMessages
    {
        public enum MsgCode
        {
            DataExist = 1,
            GeneralLogin = 2,
            InvalidInput = 3,
            InvalidNumParameter = 4,
            SystemError = 5,
        }
    }
}
