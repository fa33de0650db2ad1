namespace PelvaNix
{
    /// <summary>
    /// Names and numbers read by CProject.Rule.cs.
    /// </summary>
    public static class Bl_Project_Messages
    {
        public const int PR_EXCEPTION = 1;
        public const int PR_INVALID_INPUT = 2;
    }
}
