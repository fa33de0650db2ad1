namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CWorkflow.ValidateAssign.cs.
    /// </summary>
    public static class FMProperties
    {
        public const string INPUT_MAIN = "INPUT_MAIN";
        public const string INPUT_RESOURCES = "INPUT_RESOURCES";
        public const string INPUT_ROBOS = "INPUT_ROBOS";
    }
}
