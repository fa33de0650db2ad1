namespace Wrench_Shared
{
    /// <summary>
    /// Statuses of a request for information that CRequestForInformation.14.cs switches on.
    /// </summary>
    public enum RFI_STATUS
    {
        Answered = 1,
        Rejected = 2,
    }
}
