namespace Wrench_Shared
{
    public partial class CEnumerator
    {
        /// <summary>A yes/no setting as it is stored (e.g. the non-admin access of delegations): 1 for yes.</summary>
        public enum IsActive
        {
            YES = 1,
        }
    }
}
