namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTender.ValidateSubmitBid.cs.
    /// </summary>
    public static class TenderBid
    {
        public enum TenderBidScript
        {
            Qry_Get_BidEditSettings = 1,
            Qry_Get_BidRateMismatch = 2,
            Qry_Get_ValidateBid = 3,
            Qry_Update_BidHeader = 4,
        }
    }
}
