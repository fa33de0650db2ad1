namespace Wrench_MessageBank.CEnumerator
{
    /// <summary>Core application messages; the value is the message number in the bank.</summary>
    public enum CoreAppMsg
    {
        DataEx1 = 1,
        DataEx2 = 2,
        AA1054 = 1054,
    }
}
