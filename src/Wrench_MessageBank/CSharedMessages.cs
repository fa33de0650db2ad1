namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMaster.RemoveWFteamMaster.cs.
    /// </summary>
    public enum CSharedMessages
    {
        UNEXPECTED_ERROR = 9,
    }
}
