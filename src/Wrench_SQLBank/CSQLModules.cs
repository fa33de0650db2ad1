namespace Wrench_SQLBank
{
    /// <summary>
    /// Names and numbers read by CMail.NotifyWrenchXchange.cs.
    /// </summary>
    public static class CSQLModules
    {
        public const string GENERAL_QUERIES = "GENERAL_QUERIES";
    }
}
