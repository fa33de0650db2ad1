namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMaster.87.cs.
    /// </summary>
    public enum CSharedMessages
    {
        UNEXPECTED_ERROR = 9,
    }
}
