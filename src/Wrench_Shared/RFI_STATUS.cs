namespace Wrench_Shared
{
    /// <summary>
    /// Statuses of a request for information that CRequestForInformation.ReplyForwardedRFI.cs switches on.
    /// </summary>
    public enum RFI_STATUS
    {
        // UpdateRFIResponse writes an answered request as RequestForInformation.RFIStatus.Responded (3).
        Answered = 3,
        Rejected = 2,
    }
}
