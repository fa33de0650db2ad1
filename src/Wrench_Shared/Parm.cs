namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CSearch.MakeQueryCreation.cs.
    /// </summary>
    public static class Parm
    {
        public const string LOGIN_NAME = "LOGIN_NAME";
    }
}
