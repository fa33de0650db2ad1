namespace PelvaNix
{
    /// <summary>
    /// Names and numbers read by CProject.User.cs.
    /// </summary>
    public static class Bl_User_Messages
    {
        public const int PR_EXCEPTION = 1;
        public const int PR_INVALID_INPUT = 2;
        public const int PR_INVALID_INPUT_PARAM = 3;
    }
}
