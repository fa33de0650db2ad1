namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.ProcessModifyStageResource.cs.
    /// </summary>
    public enum USQL
    {
        GetUserInfo = 1,
    }
}
