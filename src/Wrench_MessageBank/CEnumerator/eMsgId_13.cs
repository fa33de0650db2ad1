namespace Wrench_MessageBank.CEnumerator
{
    /// <summary>Messages of module 13; the value is the message number in the bank.</summary>
    public enum eMsgId_13
    {
        InvalidInputXml = 3,
    }
}
