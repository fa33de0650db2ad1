namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CWorkflow.ProcessModifyStageResource.cs.
    /// </summary>
    public enum MsgKey
    {
        Failure = 1,
        InsertFailed = 9,
        Invalid = 3,
        InvalidInputData = 4,
    }
}
