namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMail.GetMailList.cs.
    /// </summary>
    public enum CMsgNo
    {
        eFailure = 1,
        eObjectIdEmpty = 2,
        eObjectType = 3,
    }
}
