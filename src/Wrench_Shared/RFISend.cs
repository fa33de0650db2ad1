namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CRequestForInformation.ReplyForwardedRFI.cs.
    /// </summary>
    public static class RFISend
    {
        public const int YES = 1;
    }
}
