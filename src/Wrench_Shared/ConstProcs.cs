namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMaster.RemoveTypeMaster.cs.
    /// </summary>
    public static class ConstProcs
    {
        public const int RESID_TYPE_MASTER_DETAILS = 1;
        public const int RESID_TYPE_MASTER_REMOVE_TYPE = 2;
        public const int RESID_TYPE_MASTER_RETRIEVE_OPERATION_MAIL_TEMPLATE = 3;
    }
}
