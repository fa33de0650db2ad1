namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkBreakdownStructure.ValidateTaskScheduleAndStartWorkflow.cs.
    /// </summary>
    public static class CEnumer
    {
        public enum Error
        {
            DataAltered = 1,
        }
    }
}
