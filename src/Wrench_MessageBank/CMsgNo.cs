namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMail.28.cs.
    /// </summary>
    public enum CMsgNo
    {
        eFailure = 1,
        eObjectIdEmpty = 2,
        eObjectType = 3,
    }
}
