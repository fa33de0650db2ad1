namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CRiskManagement.GetDeletedRiskList.cs.
    /// </summary>
    public static class CBiz
    {
        public enum MsgNumbers
        {
            eInvalidPayload = 9,
        }
    }
}
