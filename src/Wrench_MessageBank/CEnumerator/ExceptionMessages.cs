namespace Wrench_MessageBank.CEnumerator
{
    /// <summary>Exception messages; the value is the message number in the bank.</summary>
    public enum ExceptionMessages
    {
        UNHANDLED_EXCEPTION = 1,
    }
}
