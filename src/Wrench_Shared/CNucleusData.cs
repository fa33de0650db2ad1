namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkflow.cs.
    /// </summary>
    public static class CNucleusData
    {
        public enum Robos
        {
            RobosConfigMap = 1,
        }
    }
}
