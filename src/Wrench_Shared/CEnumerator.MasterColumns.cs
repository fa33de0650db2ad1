namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>JobColumn: the column names the callers read (CMaster.GetDistributionListDetails.cs).</summary>
        public enum JobColumn
        {
            LOGIN_NAME = 1,
        }
        /// <summary>DistributionListColumn: the column names the callers read (CMaster.GetDistributionListDetails.cs).</summary>
        public enum DistributionListColumn
        {
            CAN_USE_PUBLIC_DISTRIBUTION_LIST = 1,
        }
    }
}
