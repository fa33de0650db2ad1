namespace PelvaNix
{
    public partial class CTimeSheet
    {
        #region Enumerations

        /// <summary>How a timesheet approval is taken: by the approver, or automatically when no approver is due.</summary>
        public enum Types
        {
            Approve = 1,
            AutoApprove = 2,
        }

        #endregion
    }
}
