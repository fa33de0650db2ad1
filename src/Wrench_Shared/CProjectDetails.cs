namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.116.cs.
    /// </summary>
    public enum CProjectDetails
    {
        WORKING_REV_NO = 1,
    }
}
