namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTransmittal.ManageTransmitalQueue.cs.
    /// </summary>
    public enum ManageTask
    {
        CheckRoutingIdForCondition = 1,
        GetParallelTaskOuputStage = 2,
        GetTaskOuputStage = 3,
        MainRoutingIdForCondition = 4,
        TaskDetailForBackUserModification = 5,
    }
}
