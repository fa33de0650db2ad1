namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CProjects.ManageProjectReference.cs.
    /// </summary>
    public static class SQLNames
    {
        public const int ORDERREFERENCE_DELETE = 1;
        public const int ORDER_SELECTCOUNTBYIDS = 2;
        public const int ORDER_SELECTVALIDITYREF = 3;
    }
}
