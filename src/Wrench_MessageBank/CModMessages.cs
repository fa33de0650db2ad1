namespace Wrench_MessageBank
{
    /// <summary>
    /// Names and numbers read by CMail.GetMailDetails.cs.
    /// </summary>
    public static class CModMessages
    {
        public enum ErrorCodes
        {
            TechnicalError = 1,
        }
    }
}
