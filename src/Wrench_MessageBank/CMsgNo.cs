namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMail.28.cs.
    /// </summary>
    public enum CMsgNo
    {
        eObjectType = 1,
    }
}
