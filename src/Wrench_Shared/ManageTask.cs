namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.50.cs, CProjects.51.cs, CTimeSheet.5.cs and others.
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
