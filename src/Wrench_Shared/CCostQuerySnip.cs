namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CCost.GetCommitments.cs.
    /// </summary>
    public enum CCostQuerySnip
    {
        Base = 1,
        SummaryBaseJoin = 2,
        SummaryGroup = 3,
        SummaryOrderBy = 4,
        SummaryPrime = 5,
    }
}
