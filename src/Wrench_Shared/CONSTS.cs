namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTender.PublishTender.cs.
    /// </summary>
    public static class CONSTS
    {
        public const string ORIGIN_TYPE = "ORIGIN_TYPE";
        public const string VENDOR_ORIGIN_ID = "VENDOR_ORIGIN_ID";
    }
}
