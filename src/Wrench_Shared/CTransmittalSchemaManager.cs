namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTransmittal.GetSchemaUpdateTransmittal.cs.
    /// </summary>
    public static class CTransmittalSchemaManager
    {
        public enum Messages
        {
            APP_ERROR = 1,
            INVALID_INPUT = 2,
            WRENCH_TBL_NOT_FOUND = 3,
        }
    }
}
