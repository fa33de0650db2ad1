namespace Wrench_MessageBank.CEnumerator
{
    /// <summary>Core SQL messages; the value is the message number in the bank.</summary>
    public enum CoreSQLMsg
    {
        CS026 = 26,
    }
}
