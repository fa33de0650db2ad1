namespace Wrench_SQLBank
{
    public partial class CSQLManager
    {
        #region Query numbers
        /// <summary>Tender queries of the SQL bank that submitting a bid runs; the value is the query number.</summary>
        public enum Tender
        {
            GetBidHeaderDetailsForDML = 5311,
            UpdateBidHeader = 5312,
        }

        /// <summary>Admin queries of the SQL bank; the value is the query number.</summary>
        public enum Admin
        {
            GetUserDetails = 5401,
        }
        #endregion
    }
}
