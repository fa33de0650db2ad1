namespace Wrench_MessageBank.CEnumerator
{
    /// <summary>General message codes; the value is the message number in the bank.</summary>
    public enum MsgCodes
    {
        DUE_DATE_GREATER_CLOSED_DATE = 1,
        DUPLICATE_RISK_NUMBER = 2,
        EXCEPTION_OCCURRED = 3,
        INACTIVE_CATEGORY = 4,
        INVALID_CHANGE_RISKOWNER = 5,
        INVALID_OBJECT = 6,
        INVALID_RISK_APPROACH = 7,
        INVALID_RISK_CLOSED_DATE = 8,
        INVALID_RISK_OPEN_DATE = 9,
        INVALID_RISK_SOURCEID = 10,
        NO_EDIT_FOR_CLOSED_RISK = 11,
        NO_RECORDS = 12,
    }
}
