namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMail.42.cs.
    /// </summary>
    public enum CMessageCodes
    {
        WXC_INTERNAL_ERROR = 1,
        WXC_INVALID_PARAMETERS = 2,
    }
}
