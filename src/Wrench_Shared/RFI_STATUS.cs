namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CRequestForInformation.14.cs.
    /// </summary>
    public static class RFI_STATUS
    {
        public const string Answered = "Answered"; // REVIEW
        public const string Rejected = "REJECTED";
    }
}
