namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.IsResourceBookingAvailable.cs.
    /// </summary>
    public enum CProjectDetails
    {
        WORKING_REV_NO = 1,
    }
}
