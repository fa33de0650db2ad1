namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CMail.27.cs, CNotifications.6.cs, CTender_Remove_O.cs and others.
    /// </summary>
    public static class ADDITIONAL_INFORMATION
    {
        public const string ORIGIN_TYPE = "ORIGIN_TYPE";
        public const string VENDOR_ORIGIN_ID = "VENDOR_ORIGIN_ID";
    }
}
