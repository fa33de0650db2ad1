namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.30.cs.
    /// </summary>
    public enum USQL
    {
        GetUserInfo = 1,
    }
}
