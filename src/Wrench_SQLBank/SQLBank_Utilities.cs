namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CUtility.GenerateQRCode.cs.
    /// </summary>
    public static class SQLBank_Utilities
    {
        public static class CUtility
        {
            public enum SPNames
            {
                UPDSYSCONFIGSYSID = 30225,
            }
        }
    }
}
