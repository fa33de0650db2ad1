namespace Wrench_MessageBank.CEnumerator
{
    /// <summary>Messages of business-logic input checks; the value is the message number in the bank.</summary>
    public enum MessageBizLogic
    {
        GENERAL_EXCEPTION = 15,
        INVALID_INPUTDATASET = 9,
        INVALID_ORDER_ID = 3,
        NULL_INPUTDATASET = 4,
    }
}
