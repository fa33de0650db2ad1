namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.23.cs.
    /// </summary>
    public static class Enumerators
    {
        public enum ExceptionTypes
        {
            DOMAIN = 1,
        }
    }
}
