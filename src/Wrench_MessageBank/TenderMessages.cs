namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CTender.35.cs.
    /// </summary>
    public static class TenderMessages
    {
        public const int MissingRequestParam = 1;
    }
}
