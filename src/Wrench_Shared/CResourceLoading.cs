namespace Wrench_Shared
{
    /// <summary>
    /// Names read by CProjects.ManageResourceloadingBulk.cs (GetResourceBookingComparison).
    /// </summary>
    public static class CResourceLoading
    {
        /// <summary>Names of the result tables: the order's booking summary and the resource's task list.</summary>
        public enum Tables
        {
            BOOKING_SUMMARY = 1,
            TASK_LIST = 2,
        }
    }
}
