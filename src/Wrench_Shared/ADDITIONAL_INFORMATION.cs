namespace Wrench_Shared
{
    /// <summary>
    /// Names and numbers read by CTender.ObsoleteTender.cs.
    /// </summary>
    public enum ADDITIONAL_INFORMATION
    {
        ORIGIN_TYPE = 1,
        VENDOR_ORIGIN_ID = 2,
    }
}
