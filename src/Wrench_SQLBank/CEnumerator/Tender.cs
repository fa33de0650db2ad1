namespace Wrench_SQLBank.CEnumerator
{
    /// <summary>Tender queries of the SQL bank; the value is the query number in the module the caller names.</summary>
    public enum Tender
    {
        TenderDetails = 5301,
        TenderLineItemCnt = 5302,
        TenderVendorCnt = 5303,
        ValidateInvitees = 5304,
        ConfirmationInvitationMandatory = 5305,
    }
}
